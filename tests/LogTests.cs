// Issue 9: TraceLog feeding the on-screen viewer (ScreenLog and its views from Resources), the
// viewer's buttons and recycled list, and the JSON demo (CreateJson).
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LogTests : EngineTest
{
    /// <summary>
    /// Replacing the static LogData before each test means lists filled by an earlier test do not
    /// carry over.
    /// </summary>
    public LogTests() { LogData._Data = new LogData(); }

    /// <summary>
    /// Invokes the click handlers directly, so several taps land in one frame with no engine time
    /// between them.
    /// </summary>
    static void Tap(Button b, int times = 1) { for (int i = 0; i < times; i++) b.onClick.Invoke(); }

    /// <summary>
    /// Passing true includes inactive children, so rows the recycled list has hidden are still
    /// returned.
    /// </summary>
    static LogItem[] Rows(ScreenLog log) { return log.LogScrollView.content.GetComponentsInChildren<LogItem>(true); }

    [Fact]
    public void TraceLogLineShowsInTheViewerOnTheNextFrameCountedUnderItsLevel()
    {
        TraceLog.Instance.Log("[Scene] enter", LogLevel.Trace, true);
        TraceLog.Instance.Log("save failed", LogLevel.Error, true);
        // Nothing reaches the show list until a frame runs; lines are queued and handed over in
        // Update.
        Assert.Empty(LogData._Data.m_ShowLists);

        EngineLoop.Run(1);

        ScreenLog log = ScreenLog.Ins;
        Assert.Equal(new[] { "[Scene] enter", "save failed" }, LogData._Data.m_FilterLists.Select(d => d._Log));
        Assert.Equal(new[] { DebugLogLevel.Trace, DebugLogLevel.Error }, LogData._Data.m_FilterLists.Select(d => d._Level));
        // TextLevel index 0 is Trace and index 3 is Error; each shows the level name and its count
        // inside that level's colour tag.
        Assert.Equal("<Color=grey>Trace 1</Color>", log.TextLevel[0].text);
        Assert.Equal("<Color=red>Error 1</Color>", log.TextLevel[3].text);
        // Only the Error line is expected to carry a stack trace; the Trace line's stack stays
        // empty.
        Assert.Equal("", LogData._Data.m_FilterLists[0]._Stack);
        Assert.Contains("TraceLog.Log", LogData._Data.m_FilterLists[1]._Stack);
        // DataIndex is 1-based: the second line logged has index 2.
        Assert.EndsWith("] save failed</Color>", Rows(log).Single(r => r.DataIndex == 2).TextLog.text);
        // Logging alone does not open the viewer.
        Assert.False(log.LogNode.activeSelf);
    }

    [Fact]
    public void ViewerOpensOnSixQuickTapsFiltersByLevelAndTextShowsStackCleansAndPrints()
    {
        ScreenLog log = ScreenLog.Ins;
        TraceLog.Instance.Log("boot", LogLevel.Trace);
        TraceLog.Instance.Log("box 7 saved", LogLevel.Log);
        TraceLog.Instance.Log("box 7 failed", LogLevel.Error);
        TraceLog.Instance.Log(null, LogLevel.Log);  // a failed request's _Obj as string
        EngineLoop.Run(1);

        // Five taps, a ten-frame pause, then five more do not open the viewer; only the sixth tap
        // of an unbroken run does.
        Tap(log.BtnOpen, 5);
        EngineLoop.Run(10);                         // a pause over 0.3 s starts the count again
        Tap(log.BtnOpen, 5);
        Assert.False(log.LogNode.activeSelf);
        Tap(log.BtnOpen);
        Assert.True(log.LogNode.activeSelf);
        Assert.False(log.BtnOpen.gameObject.activeSelf);

        Tap(log.BtnArray[5]);                       // Trace off: hidden, still counted
        // The null message appears as the text Null in the filtered list.
        Assert.Equal(new[] { "box 7 saved", "box 7 failed", "Null" }, LogData._Data.m_FilterLists.Select(d => d._Log));
        Assert.Equal("<Color=grey>Trace 1</Color>", log.TextLevel[0].text);
        // A second tap on index 5 brings Trace back, so all four lines pass the filter again.
        Tap(log.BtnArray[5]);
        Assert.Equal(4, LogData._Data.m_FilterLists.Count);

        // Only lines containing the typed text remain; the rows refresh on the next frame, which
        // is why a frame runs before the single row is tapped.
        log.InputFilter.onEndEdit.Invoke("failed");
        Assert.Equal(new[] { "box 7 failed" }, LogData._Data.m_FilterLists.Select(d => d._Log));
        EngineLoop.Run(1);
        Tap(Rows(log).Single().BtnSelect);
        // Selecting a row shows its message and its stack, separated by a line of equals signs.
        Assert.Contains("\n========================\n", log.TextStack.text);
        Assert.Contains("TraceLog.Log", log.TextStack.text);

        // BtnArray index 0 clears every line, after which the level label shows the name without a
        // count.
        Tap(log.BtnArray[0]);
        EngineLoop.Run(1);
        Assert.Empty(LogData._Data.m_ShowLists);
        Assert.Empty(Rows(log));
        Assert.Equal("<Color=red>Error</Color>", log.TextLevel[3].text);

        // BtnArray index 4 closes the viewer and brings the open button back.
        Tap(log.BtnArray[4]);
        Assert.False(log.LogNode.activeSelf);
        Assert.True(log.BtnOpen.gameObject.activeSelf);

        // Setting the same key twice updates one print row rather than adding a second one.
        ScreenLog.SetPrint("fps", "30");
        ScreenLog.SetPrint("fps", "60");
        PrintItem print = log.PrintTrans.GetComponentsInChildren<PrintItem>().Single();
        Assert.Equal("fps", print.TextKey.text);
        Assert.Equal("60", print.TextValue.text);
    }

    [Fact]
    public void ListRecyclesItsRowsAsItScrollsAndARecycledRowShowsItsOwnStack()
    {
        ScreenLog log = ScreenLog.Ins;
        EngineLoop.Run(1);
        // Six taps open the viewer before the lines arrive.
        Tap(log.BtnOpen, 6);
        // Thirty lines, the last one an Error so that its row has a stack to show.
        for (int i = 1; i <= 30; i++) TraceLog.Instance.Log("line " + i, i == 30 ? LogLevel.Error : LogLevel.Log);
        EngineLoop.Run(2);

        LogItem[] rows = Rows(log);
        // The list keeps only ItemNum row objects rather than one per line; at the newest end they
        // hold indices 10 to 30, which is 21 rows.
        Assert.Equal(log.LogScrollView.ItemNum, rows.Length);
        Assert.Equal(Enumerable.Range(10, 21), rows.Select(r => r.DataIndex).OrderBy(i => i));
        Assert.All(rows, r => Assert.Contains("] line " + r.DataIndex + "<", r.TextLog.text));
        // The recycled row showing index 30 must show that line's stack, not the stack of the line
        // it held first.
        Tap(rows.Single(r => r.DataIndex == 30).BtnSelect);
        Assert.Contains("TraceLog.Log", log.TextStack.text);

        // A normalized y of 1 scrolls to the top; the same row objects then hold indices 1 to 21,
        // each with its own text.
        log.LogScrollView.normalizedPosition = new Vector2(0, 1);
        EngineLoop.Run(1);
        Assert.Equal(Enumerable.Range(1, 21), rows.Select(r => r.DataIndex).OrderBy(i => i));
        Assert.All(rows, r => Assert.Contains("] line " + r.DataIndex + "<", r.TextLog.text));
    }

    [Fact]
    public async Task LogQueueHandsOverEveryItemPushedFromAnotherThreadOnceInOrder()
    {
        // ScreenLog.Log pushes from the caller's thread; Update drains on the main thread.
        var queue = new XyLog.DoubleList<int>();
        // Runs the shared thread check against XyLog's own DoubleList.
        await MessageBusTests.PushFromAThreadWhileDraining(queue.Push, queue.AnyData, drained => queue.ForEach(drained.Add));
    }

    [Fact]
    public void XyLogNetHttpGoesOnToTheNextRequestAfterACallbackThrows()
    {
        XyLog.NetHttp net = XyLog.ScriptMG<XyLog.NetHttp>.Ins;
        var log = new System.Collections.Generic.List<string>();
        // The first callback throws; the test expects the second request still to be sent and its
        // callback to run.
        net.Visit("http://cdn.example/sv/bgm_801.wav", o => { log.Add("first"); throw new System.InvalidOperationException("callback"); });
        net.Visit("http://cdn.example/sv/bgm_801.wav", o => log.Add("second"));

        Assert.True(EngineLoop.RunUntil(() => log.Count == 2));
        Assert.Equal(new[] { "first", "second" }, log);
    }

    [Fact]
    public void JsonDemoWritesBothFilesUnderDataPathAndReadsThemBack()
    {
        // The example's folder is part of the project's Assets folder (Application.dataPath).
        string dir = Path.Combine(Application.dataPath, "3rd", "LitJson", "Example", "CreateJson");
        // Creates the folder so the demo's writes have a place to go.
        Directory.CreateDirectory(dir);
        // A Text named lb_text receives the demo's messages, as the asserts on label.text below
        // show.
        Text label = new GameObject("lb_text").AddComponent<Text>();
        CreateJson demo = new GameObject("CreateJson").AddComponent<CreateJson>();

        // Loading before any file exists only shows a prompt.
        demo.LoadFromJson();
        Assert.Equal("Please create json first", label.text);
        demo.CreateStringJson();
        Assert.True(File.Exists(Path.Combine(dir, "example.json")));
        demo.LoadFromJson();
        Assert.Equal("Show The base Type : \nstring is: This is string;\tint value is :2222;\tbool value is : True;\t"
            + "float value is : 3.14;\tdouble value is : 3.14;\n\n show the list : \n the list count is 4"
            + "List[0] is this is list\tList[1] is Monday\tList[2] is Tursday\tList[3] is Wensday\t\n\n"
            + " show the dict : \nmonday is :one\nTursday is :two\nWensday is :three\n", label.text);

        // Trim drops any line ending written after the JSON.
        demo.CreateJsonByClass();
        Assert.Equal("{\"str\":\"str\",\"int_num\":2222,\"m_list\":[1,2,3,4]}", File.ReadAllText(Path.Combine(dir, "class.json")).Trim());
        demo.LoadJsonFromClass();
        // The loaded object is reported by its type name; the + marks json_class as a class nested
        // in CreateJson.
        Assert.Equal("class  is CreateJson+json_class", label.text);
    }
}
