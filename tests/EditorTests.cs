/*
 * Drives the music-box editor end to end. Each test opens a box by ID through the test server,
 * waits for it to load, then acts through bag rows, the editor's public fields, simulated taps and
 * fingers. It checks the scene graph, bag counts and UI state. The helpers turn IDs into bag
 * counts, list rows and part transforms, and replay pointer events on a row's click or drag
 * component. Bag counts live in the static BagData.MyBag, so counts read after an action show what
 * the editor moved in or out of the box. EngineLoop.Step and RunUntil let downloads and deferred
 * UI refreshes finish before asserting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EditorTests : EngineTest
{
    // Base 1002, a tinted half-size star (5001) above its centre, a small flower (4001) at a corner.
    const string StarBox = "{'Env':'','Platform':{'ID':'1002','Position':'(0,0,0)','Rotation':'(0,0,0,1)','Scale':'(1,1,1)'},'Objects':["
        + "{'ID':'5001','Position':'(0,1,0)','Rotation':'(0,0,0,1)','Scale':'(0.5,0.5,0.5)','Color':'(1,0.5,0.25,1)'},"
        + "{'ID':'4001','Position':'(0.35,0.6,0.35)','Rotation':'(0,0,0,1)','Scale':'(0.2,0.2,0.2)'}],'Music':{'Sort':'','BGM':'','MixAudios':[],'Record':''}}";

    /// <summary>
    /// Registers StarBox under "star" on every call, so any test may open it, then creates the
    /// editor and fails the test if loading never finishes. The quote swap turns the single-quoted
    /// literal into valid JSON.
    /// </summary>
    static EditorScene Open(string box)
    {
        Server.Boxes["star"] = StarBox.Replace('\'', '"');
        EditorScene s = EditorScene.Create(box);
        Assert.True(s.WaitLoaded());
        return s;
    }
    /// <summary>
    /// A wrong path makes Find return null, so a missing child fails with a null reference rather
    /// than an assertion.
    /// </summary>
    static string Text(Transform t, string path) { return t.Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// Counts come back in the order of the IDs given; an ID with no bag entry throws instead of
    /// reading as zero.
    /// </summary>
    static int[] Nums(params string[] ids) { return ids.Select(id => BagData.MyBag.Dict[id].Num).ToArray(); }
    /// <summary>
    /// GameObject.Find returns null when no active object has that name, which is how the tests see
    /// a deleted part.
    /// </summary>
    static Transform Part(string id) { return GameObject.Find(id)?.transform; }
    /// <summary>
    /// Row names must end in an underscore plus the bag ID; First throws if the current tab doesn't
    /// list that ID.
    /// </summary>
    static Transform Row(EditorScene s, string id) { return s.UI._View.content.Cast<Transform>().First(r => r.name.EndsWith("_" + id)); }
    static PointerEventData At(Vector2 p) { return new PointerEventData(null) { position = p }; }
    /// <summary>
    /// Sends only the pointer-down of a tap, at the screen origin, to the row's ClickIcon.
    /// </summary>
    static void TapRow(EditorScene s, string id) { Row(s, id).GetComponent<ClickIcon>().OnPointerDown(At(Vector2.zero)); }
    /// <summary>
    /// Replays begin, drag and end in that order; callers pass ScreenOf a world point, so the drop
    /// lands at that point.
    /// </summary>
    static void DragRow(EditorScene s, string id, Vector2 to)
    {
        DragIcon d = Row(s, id).GetComponent<DragIcon>();
        d.OnBeginDrag(At(Vector2.zero));
        d.OnDrag(At(to));
        d.OnEndDrag(At(to));
    }
    /// <summary>
    /// A toggle counts as shown when its first child is active and its second is inactive, so the
    /// tests depend on that child order.
    /// </summary>
    static bool Shows(Transform toggle) { return toggle.GetChild(0).gameObject.activeSelf && !toggle.GetChild(1).gameObject.activeSelf; }
    /// <summary>
    /// The 0.02 tolerance absorbs float error from screen-to-world round trips, and the message
    /// prints both vectors on failure.
    /// </summary>
    static void Near(Vector3 want, Vector3 got) { Assert.True(Vector3.Distance(want, got) < 0.02f, want + " != " + got); }

    [Fact]
    public void OpenBuildsTheBagAndRebuildsTheSavedBox()
    {
        // Only requests logged after this point are searched, so earlier tests' traffic can't
        // satisfy the check.
        int from = Server.Requests.Count;
        EditorScene s = EditorScene.Create("7");
        // One frame after Create the loading popup must already be up, and it must be gone once
        // loading ends.
        EngineLoop.Step();
        Assert.True(Pop("Loading").gameObject.activeSelf);
        Assert.True(s.WaitLoaded());
        Assert.False(Pop("Loading").gameObject.activeSelf);
        // The bag list must be fetched with the editor's token as a bearer header.
        Assert.Contains(Server.Requests.Skip(from), r => r.Path == "/baby-app/music/mySubList" && r.Authorization == "Bearer " + EditorScene.Token);

        // The bag holds what the box doesn't (the Dancer is in it); every sort but the dolls is padded
        // with zero-count entries; every mix track gets volume 0.
        Assert.Equal(new[] { 1, 0, 0 }, Nums("3001", "3002", "2001"));
        Assert.Equal("Dancer数量不足", s.Editor.CanAdd(BagData.MyBag.Dict["2001"]));
        // Doll 2002 isn't owned, and dolls aren't padded, so it has no entry at all.
        Assert.False(BagData.MyBag.Dict.ContainsKey("2002"));
        Assert.Equal("901:0 902:0 903:0", string.Join(" ", s.Editor._used_Music.MixAudios.Select(m => m.ID + ":" + m.Volumn)));
        Assert.Equal("801", s.Editor._used_Music.BGM);
        // Two background tracks and three mix tracks are listed in the audio panels.
        Assert.Equal(new[] { 2, 3 }, new[] { s.Audio._BGM_View, s.Audio._Audio_View }.Select(v => v.content.childCount));

        // Rebuilt parts sit under Box/Model/Platform/<base ID>/Objects, and the backdrop sits
        // under Box/Model/Env.
        Transform model = GameObject.Find("Box/Model").transform, objects = model.Find("Platform/1001/Objects");
        Assert.NotNull(model.Find("Env/6001").GetComponent<SkyBoxUtil>());
        Assert.Equal(new[] { "2001", "3001", "4001" }, objects.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
        Near(new Vector3(0.3f, 0.2f, 0.1f), objects.Find("3001").position);
        // The saved rotation is a quarter turn about Y, since 0.70711 is sin 45°. Unity's
        // quaternion == allows small error, so the rounded constant still matches.
        Assert.True(new Quaternion(0, 0.70711f, 0, 0.70711f) == objects.Find("3001").rotation);
        Near(new Vector3(0.5f, 0.5f, 0.5f), objects.Find("4001").localScale);
        // The three placed objects make the count of 3; the base and the backdrop are tracked in
        // their own fields.
        Assert.Equal("1001 6001 3", s.Editor._used_Platform.ID + " " + s.Editor._used_Env.ID + " " + s.Editor._used_Part.Count);
    }

    [Fact]
    public void AFailedBagRequestOffersARetry()
    {
        EditorScene s = EditorScene.Create("7");
        // The token changes after Create but before any frame runs, so the bag request that
        // follows is sent with it and fails.
        GameDataManager.Token = "expired";
        Assert.True(EngineLoop.RunUntil(() => Pop("ConfirmWindow")?.gameObject.activeSelf == true));
        Assert.Equal("获取背包失败,是否重试?", Text(Pop("ConfirmWindow"), "Msg"));
        // The working token is restored before confirming, so the retry succeeds and the box
        // loads.
        GameDataManager.Token = EditorScene.Token;
        Pop("ConfirmWindow").GetComponent<ConfirmCtrl>().Confirm();
        Assert.True(s.WaitLoaded());
        Assert.Equal("1001", s.Editor._used_Platform.ID);
    }

    [Fact]
    public void SelfUseStartsFromAnEmptyBagWithEveryDoll()
    {
        int from = Server.Requests.Count;
        // selfUse fetches the scene JSON from the backend endpoint and never requests the user's
        // bag list.
        EditorScene s = EditorScene.Create("s1", selfUse: true);
        Assert.True(s.WaitLoaded());
        Assert.Contains(Server.Requests.Skip(from), r => r.Path == "/backend-app/musicGiftScenes/getJson");
        Assert.DoesNotContain(Server.Requests.Skip(from), r => r.Path == "/baby-app/music/mySubList");
        Assert.Equal("您的音乐盒空空如也", Text(Pop("TipInfoWindow"), "Content"));
        s.UI.OnClick_BTN(1);
        EngineLoop.Step();
        // Every doll is listed on tab 1 at count 0.
        Assert.Equal(new[] { "0", "0" }, new[] { "2001", "2002" }.Select(id => Text(Row(s, id), "num")));
    }

    [Fact]
    public void TabsListTheBagWithNamesCountsAndIconsDownloadedOnce()
    {
        EditorScene s = Open("7");
        // Expected ID:count pairs per tab in list order; tab n lists the IDs starting with n+1,
        // from bases through backdrops.
        string[] want = { "1001:0 1002:1", "2001:0", "3001:1 3002:0", "4001:2 4002:0", "5001:1 5002:0", "6001:0 6002:0" };
        for (int tab = 0; tab < 6; tab++)
        {
            s.UI.OnClick_BTN(tab);
            EngineLoop.Step();
            Transform[] rows = s.UI._View.content.Cast<Transform>().ToArray();
            Assert.Equal(want[tab], string.Join(" ", rows.Select(r => r.name.Split('_').Last() + ":" + Text(r, "num"))));
            // Icons arrive asynchronously, so each tab waits until every row has a texture.
            Assert.True(EngineLoop.RunUntil(() => rows.All(r => r.Find("icon").GetComponent<RawImage>().texture != null)));
        }
        Assert.Equal("Night sky", Text(Row(s, "6001"), "name"));
        // The six tabs list 2+1+2+2+2+2 = 11 rows, and each row's icon was cached to its own file.
        Assert.Equal(11, System.IO.Directory.GetFiles(Application.persistentDataPath + "/textures").Length);
        int from = Server.Requests.Count;
        s.UI.OnClick_BTN(2);
        // Reopening tab 2 takes its icons from the disk cache, so no image request is sent.
        EngineLoop.Run(3);
        Assert.Equal(1, Row(s, "3002").Find("icon").GetComponent<RawImage>().texture.width);
        Assert.DoesNotContain(Server.Requests.Skip(from), r => r.Path.StartsWith("/image/"));
        // mark_ani is on for the zero-count row 3002 and off for the owned row 3001.
        Assert.True(Row(s, "3002").Find("mark_ani").gameObject.activeSelf);
        Assert.False(Row(s, "3001").Find("mark_ani").gameObject.activeSelf);
    }

    [Fact]
    public void PlacingABaseThenAnItemFilesThemAndMovesTheBagCounts()
    {
        EditorScene s = Open("10");
        s.UI.OnClick_BTN(2);
        EngineLoop.Step();
        // Dropping an item before any base is placed only shows a tip asking for a base.
        DragRow(s, "3001", s.ScreenOf(Vector3.zero));
        Assert.Equal("请先装置底座", Text(Pop("TipInfoWindow"), "Content"));
        // With the Dancer count at zero, CanAdd refuses it however the box is set up.
        BagData.MyBag.Dict["2001"].Num = 0;
        Assert.Equal("Dancer数量不足", s.Editor.CanAdd(BagData.MyBag.Dict["2001"]));

        s.UI.OnClick_BTN(0);
        EngineLoop.Step();
        TapRow(s, "1001");
        // Tapping a base row asks first, because replacing a base clears the edited scene.
        Assert.Equal("更换底座将清除所有已编辑的场景，是否继续?", Text(Pop("ConfirmWindow"), "Msg"));
        Pop("ConfirmWindow").GetComponent<ConfirmCtrl>().Confirm();
        // While the model downloads, its slot holds a placeholder with a collider but no renderer,
        // and any other item is refused with a downloading tip.
        Transform loading = GameObject.Find("Box/Model/Platform/1001").transform;
        Assert.NotNull(loading.GetComponent<MeshCollider>());
        Assert.Null(loading.GetComponent<MeshRenderer>());
        Assert.Equal("正在下载，请稍后", s.Editor.CanAdd(BagData.MyBag.Dict["1002"]));
        // PartItem is added only once the model has finished loading.
        Assert.True(EngineLoop.RunUntil(() => Part("1001")?.GetComponent<PartItem>() != null));
        Assert.Equal("1001", s.Editor._used_Platform.ID);
        Assert.Equal("0", Text(Row(s, "1001"), "num"));
        // CanAdd returns the literal string "null" when the item may be added, not a null
        // reference.
        Assert.Equal("null", s.Editor.CanAdd(BagData.MyBag.Dict["1001"]));

        s.UI.OnClick_BTN(2);
        EngineLoop.Step();
        DragRow(s, "3001", s.ScreenOf(new Vector3(1, 0, 0.5f)));
        // The dropped item is parented under Objects before its model has loaded.
        Assert.Equal("Objects", Part("3001").parent.name);
        Assert.True(EngineLoop.RunUntil(() => Part("3001")?.GetComponent<PartItem>() != null));
        Assert.Same(Part("1001"), Part("3001").parent.parent);
        // The drop at world (1, 0, 0.5) puts the part exactly there on the new base.
        Near(new Vector3(1, 0, 0.5f), Part("3001").position);
        Assert.Equal(new[] { 1 }, Nums("3001"));
        Assert.Equal("3001", s.Editor._used_Part.Single().ID);
    }

    [Fact]
    public void ReplacingTheBaseReturnsItsPartsAndANewBackdropReleasesTheOld()
    {
        EditorScene s = Open("7");
        Transform oldEnv = Part("6001");
        TapRow(s, "1001");
        // Tapping the base already in use opens no confirmation.
        Assert.Null(Pop("ConfirmWindow"));
        TapRow(s, "1002");
        Pop("ConfirmWindow").GetComponent<ConfirmCtrl>().Confirm();
        Assert.True(EngineLoop.RunUntil(() => s.Editor._used_Platform.ID == "1002"));
        EngineLoop.Step();
        // The old base and every part go back to the bag: 1001 goes 0 to 1, 2001 goes 0 to 1, 3001
        // goes 1 to 2 and 4001 goes 2 to 3, while 1002 is used and goes 1 to 0.
        Assert.Equal(new[] { 1, 0, 1, 2, 3 }, Nums("1001", "1002", "2001", "3001", "4001"));
        Assert.Empty(s.Editor._used_Part);
        Assert.Equal("1002", GameObject.Find("Box/Model/Platform").transform.Cast<Transform>().Single().name);
        Assert.Equal(0, Part("1002").Find("Objects").childCount);

        s.UI.OnClick_BTN(5);
        EngineLoop.Step();
        TapRow(s, "6002");
        Assert.True(EngineLoop.RunUntil(() => s.Editor._used_Env.ID == "6002"));
        EngineLoop.Step();
        // Unity's overloaded == reports a destroyed object as null, so this shows the old backdrop
        // was destroyed.
        Assert.True(oldEnv == null);
        Assert.Same(s.Editor._used_Env_Obj.transform, GameObject.Find("Box/Model/Env").transform.Cast<Transform>().Single());
        Assert.NotNull(s.Editor._used_Env_Obj.GetComponent<SkyBoxUtil>());
        // 6001 returns to the bag at 1, while 6002, which listed at 0, now reads -1.
        Assert.Equal(new[] { 1, -1 }, Nums("6001", "6002"));

        // The backdrop surrounds the camera; a tap still reaches the base inside it.
        s.Tap(s.ScreenOf(new Vector3(-0.4f, 0.5f, -0.4f)));
        Assert.Same(Part("1002"), s.Editor.CurrSelect);
    }

    [Fact]
    public void SelectingAPartOutlinesItAndTheControlsChangeIt()
    {
        EditorScene s = Open("star");
        Transform star = Part("5001"), mark = s.Mark.transform.Find("Mark");
        // The saved tint (1, 0.5, 0.25) is applied to the material on load.
        Assert.Equal(new Color(1, 0.5f, 0.25f), star.GetComponent<Renderer>().material.color);

        s.Tap(s.ScreenOf(star.position));
        Assert.Same(star, s.Editor.CurrSelect);
        Assert.True(star.GetComponent<HighlightPlus.HighlightEffect>().highlighted);
        Assert.True(s.Mark.gameObject.activeSelf);
        Near(star.position, mark.position);
        // Camera control is off while a part is selected and comes back on deselect, as the end of
        // the test checks.
        Assert.False(s.Editor.R_CameraCtrl.enabled);
        Assert.True(Shows(s.UI.del) && Shows(s.UI.suo) && s.UI._slider.enabled);
        Assert.Equal(1f, s.UI._slider.value);
        // The hex field shows the tint rounded to bytes: 0.5×255 = 127.5 gives 80, and 0.25×255 =
        // 63.75 gives 40.
        Assert.Equal("FF8040", s.ChangeColor._Input.text);

        // Height, hue, hex colour.
        s.UI._slider.value = 1.5f;
        EngineLoop.Step();
        // The slider writes local Y directly, and the mark follows the part.
        Assert.Equal(1.5f, star.localPosition.y);
        Near(star.position, mark.position);
        // Hue 0.5 keeps saturation 0.75 and value 1 from (1, 0.5, 0.25), giving cyan (0.25, 1, 1).
        s.ChangeColor._Sh.value = 0.5f;
        Assert.Equal(new Color(0.25f, 1, 1), star.GetComponent<ItemColor>().GetColor());
        s.ChangeColor._Input.text = "#00ff00";
        // Setting text alone doesn't raise onEndEdit, so it's invoked by hand; a leading # is
        // accepted.
        s.ChangeColor._Input.onEndEdit.Invoke(s.ChangeColor._Input.text);
        Assert.Equal(Color.green, star.GetComponent<Renderer>().material.color);
        s.ChangeColor._Input.text = "nothex";
        s.ChangeColor._Input.onEndEdit.Invoke(s.ChangeColor._Input.text);
        // Bad hex is rejected: the field shows the current colour again and the material stays
        // green.
        Assert.Equal("00FF00", s.ChangeColor._Input.text);
        Assert.Equal(Color.green, star.GetComponent<Renderer>().material.color);

        // One finger on the part moves it at its height, one elsewhere turns it, two pinch it on the chosen axis.
        Vector3 to = new Vector3(0.6f, 1.5f, 0.2f);
        EditorScene.Fingers(s.ScreenOf(star.position));
        EditorScene.Fingers(s.ScreenOf(to));
        EditorScene.Lift();
        // The drag starts on the part, so it moves to the screen point of (0.6, 1.5, 0.2) while
        // keeping its height of 1.5.
        Near(to, star.position);
        EditorScene.Fingers(new Vector2(100, 300));
        EditorScene.Fingers(new Vector2(200, 300));
        EditorScene.Lift();
        // A drag that starts off the part turns it instead of moving it.
        Assert.NotEqual(Quaternion.identity, star.localRotation);
        s.UI.Btn_guiling();
        Assert.Equal(Quaternion.identity, star.localRotation);
        s.ChangeColor.SetXYZ("");
        Vector2 c = s.ScreenOf(star.position);
        EditorScene.Fingers(c - new Vector2(50, 0), c + new Vector2(50, 0));
        EditorScene.Fingers(c - new Vector2(50, 0), c + new Vector2(150, 0));
        EditorScene.Lift();
        // After SetXYZ(""), a pinch whose spread goes from 100 to 200 pixels doubles X only, from
        // 0.5 to 1.
        Near(new Vector3(1, 0.5f, 0.5f), star.localScale);

        // A tap on nothing deselects.
        s.Tap(new Vector2(50, 50));
        Assert.Null(s.Editor.CurrSelect);
        Assert.False(star.GetComponent<HighlightPlus.HighlightEffect>().highlighted || s.Mark.gameObject.activeSelf);
        Assert.True(s.Editor.R_CameraCtrl.enabled);
        Assert.False(Shows(s.UI.del) || s.UI._slider.enabled || s.ChangeColor.change.activeSelf);
    }

    [Fact]
    public void LockUnlockAdvancedRotationWireFrameAndTheBase()
    {
        EditorScene s = Open("star");
        Transform star = Part("5001"), plat = Part("1002");
        Vector2 at = s.ScreenOf(star.position);
        s.Tap(at);
        s.UI.Btn_gaoji();
        EditorScene.Fingers(new Vector2(100, 300), new Vector2(300, 300));
        EditorScene.Fingers(new Vector2(100, 250), new Vector2(300, 350));
        EditorScene.Lift();
        // With Btn_gaoji, two fingers whose line tilts from level to sloped rotate the part.
        Assert.NotEqual(Quaternion.identity, star.localRotation);
        // The part's own material instance is kept so the test can check that the second toggle
        // restores that exact instance.
        Material own = star.GetComponent<Renderer>().material;
        s.UI.Btn_xiankuang();
        Assert.Equal("Custom/WireFrame", star.GetComponent<Renderer>().material.shader.name);
        s.UI.Btn_xiankuang();
        Assert.Same(own, star.GetComponent<Renderer>().material);

        // A locked part can't be picked until everything is unlocked.
        s.UI.Btn_suo();
        // Locking the selected part also drops the selection.
        Assert.Null(s.Editor.CurrSelect);
        s.Tap(at);
        Assert.Null(s.Editor.CurrSelect);
        s.UI.Btn_jiesuo();
        // Btn_jiesuo unlocks every part at once and shows a tip.
        Assert.Equal("已解锁全部组件", Text(Pop("TipInfoWindow"), "Content"));
        s.Tap(at);
        Assert.Same(star, s.Editor.CurrSelect);

        // The base: outlined, no mark, delete, lock or height; a drag off it turns it, a pinch scales it.
        Vector2 corner = s.ScreenOf(new Vector3(-0.4f, 0.5f, -0.4f));
        s.Tap(corner);
        Assert.Same(plat, s.Editor.CurrSelect);
        Assert.True(plat.GetComponent<HighlightPlus.HighlightEffect>().highlighted);
        Assert.False(star.GetComponent<HighlightPlus.HighlightEffect>().highlighted || s.Mark.gameObject.activeSelf);
        Assert.False(Shows(s.UI.del) || Shows(s.UI.suo) || s.UI._slider.enabled);
        s.UI.Btn_Del();
        s.UI.Btn_suo();
        // Delete and lock have no effect on the base, which stays selected.
        Assert.Same(plat, s.Editor.CurrSelect);
        EditorScene.Fingers(new Vector2(100, 300));
        EditorScene.Fingers(new Vector2(200, 300));
        EditorScene.Lift();
        Assert.NotEqual(Quaternion.identity, plat.rotation);
        EditorScene.Fingers(corner, corner + new Vector2(100, 0));
        EditorScene.Fingers(corner, corner + new Vector2(200, 0));
        EditorScene.Lift();
        // A pinch on the base whose spread goes from 100 to 200 pixels doubles its scale on every
        // axis, from 1 to 2.
        Near(new Vector3(2, 2, 2), plat.localScale);
    }

    [Fact]
    public void DeletingAPartOrTheBaseReturnsThemToTheBag()
    {
        EditorScene s = Open("star");
        // Tab 4 is opened so the 5001 row is listed and its count can be read after the delete.
        s.UI.OnClick_BTN(4);
        s.Tap(s.ScreenOf(Part("5001").position));
        s.UI.Btn_Del();
        // The frame step lets the removal finish before Part looks for it.
        EngineLoop.Step();
        Assert.Null(Part("5001"));
        Assert.Null(s.Editor.CurrSelect);
        Assert.Equal("1", Text(Row(s, "5001"), "num"));
        Assert.Equal("4001", s.Editor._used_Part.Single().ID);

        s.Tap(s.ScreenOf(new Vector3(-0.4f, 0.5f, -0.4f)));
        // DelPart removes the base even though the delete button ignores it, and the remaining
        // flower is returned along with the base.
        s.Editor.DelPart();
        EngineLoop.Step();
        Assert.Null(Part("1002"));
        Assert.Null(s.Editor._used_Platform);
        Assert.Empty(s.Editor._used_Part);
        Assert.Equal(new[] { 1, 1, 3 }, Nums("1002", "5001", "4001"));
    }
}
