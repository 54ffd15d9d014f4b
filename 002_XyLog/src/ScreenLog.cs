/*
 * An on-screen log console. Log only enqueues entries into a lock-guarded DoubleList, and Update
 * drains them into LogImpl on the main thread. LogImpl counts each entry per level, stores it in
 * LogData._Data.m_ShowLists and, if FilterItem accepts it, appends it to m_FilterLists and adds
 * one row to LogScrollViewEx. The scroll view calls back LoadLogItem and UpdateItem, which fill
 * LogItem prefabs from m_FilterLists by 1-based row. Level buttons and the filter input rebuild
 * m_FilterLists from m_ShowLists through FilterList, and the hidden panel opens after a burst of
 * quick clicks on BtnOpen.
 */
using XyLog;
using UnityEngine;
using UnityEngine.UI;

// 功能：打印至屏幕

public class ScreenLog : MonoBehaviour
{
    // 公有变量 ========================================
    private const int c_LogNum = 50000;
    /// <summary>
    /// OnClickBtnOpen opens the panel once the quick-click count exceeds this, which is the sixth
    /// click in a row.
    /// </summary>
    private const int c_iClickCount = 5;
    private static ScreenLog m_Ins;
    /// <summary>
    /// Finds the scene object named ScreenLog, or instantiates the ScreenLog prefab from Resources,
    /// and caches its component; SetPrint depends on this having run once.
    /// </summary>
    public static ScreenLog Ins
    {
        get
        {
            if (null == m_Ins)
            {
                GameObject Obj = GameObject.Find("ScreenLog");
                if (null == Obj)
                {
                    var Prefab = Resources.Load("ScreenLog");
                    Obj = GameObject.Instantiate(Prefab) as GameObject;
                    Obj.name = "ScreenLog";
                }
                m_Ins = Obj.GetComponent<ScreenLog>();
            }
            return m_Ins;
        }
    }

    // 私有变量 ========================================
    private DoubleList<LogItemData> m_LogDatas = new DoubleList<LogItemData>();
    /// <summary>
    /// Number of BtnOpen clicks in the current burst, each within 0.3 s of the one before.
    /// </summary>
    private int m_iClickTimes = 0;
    /// <summary>
    /// realtimeSinceStartup of the last BtnOpen click.
    /// </summary>
    private float m_fLastClick = 0;

    // 公有变量
    public Button BtnOpen = null;
    public GameObject LogNode = null;

    public Text TextStack = null;
    /// <summary>
    /// One label per level, indexed by the DebugLogLevel value.
    /// </summary>
    public Text[] TextLevel = null;
    /// <summary>
    /// Indices 0 to 4 are clean, collapse, setting, policy and close; indices 5 to 8 toggle Trace,
    /// Debug, Info and Error.
    /// </summary>
    public Button[] BtnArray = null;
    public InputField InputFilter = null;
    public Transform PrintTrans = null;
    public LogScrollViewEx LogScrollView = null;

    // Unity函数 ========================================
    void Awake()
    {
        // The console survives scene loads; only the open button shows until the panel is opened.
        DontDestroyOnLoad(gameObject);
        BtnOpen.gameObject.SetActive(true);

        // 按钮事件
        LogScrollView.LoadFunc = LoadLogItem;
        // The scroll view builds and rebinds its rows from m_FilterLists through these two
        // callbacks.
        LogScrollView.UpdateFunc = UpdateItem;
        // Button colours and level labels start from the state already held in LogData._Data.
        SelectBtn(BtnArray[5], LogData._Data._IsLevelShow[(int)DebugLogLevel.Trace]);
        SelectBtn(BtnArray[6], LogData._Data._IsLevelShow[(int)DebugLogLevel.Debug]);
        SelectBtn(BtnArray[7], LogData._Data._IsLevelShow[(int)DebugLogLevel.Info]);
        SelectBtn(BtnArray[8], LogData._Data._IsLevelShow[(int)DebugLogLevel.Error]);

        LevelNum(DebugLogLevel.Trace, LogData._Data._iLevelNum[(int)DebugLogLevel.Trace]);
        LevelNum(DebugLogLevel.Debug, LogData._Data._iLevelNum[(int)DebugLogLevel.Debug]);
        LevelNum(DebugLogLevel.Info, LogData._Data._iLevelNum[(int)DebugLogLevel.Info]);
        LevelNum(DebugLogLevel.Error, LogData._Data._iLevelNum[(int)DebugLogLevel.Error]);

        BtnOpen.onClick.AddListener(() => { OnClickBtnOpen(); });
        BtnArray[0].onClick.AddListener(() => { OnClickBtnClean(); });
        BtnArray[1].onClick.AddListener(() => { OnClickBtnCollapse(); });
        BtnArray[2].onClick.AddListener(() => { OnClickBtnSetting(); });
        BtnArray[3].onClick.AddListener(() => { OnClickBtnPolicy(); });
        BtnArray[4].onClick.AddListener(() => { OnClickBtnClose(); });
        BtnArray[5].onClick.AddListener(() => { OnClickBtnTrace(); });
        BtnArray[6].onClick.AddListener(() => { OnClickBtnDebug(); });
        BtnArray[7].onClick.AddListener(() => { OnClickBtnInfo(); });
        BtnArray[8].onClick.AddListener(() => { OnClickBtnError(); });
        InputFilter.onEndEdit.AddListener((_Str) => { OnEndEditFilter(_Str); });

        // 屏幕适配
        CanvasScaler Scaler = this.gameObject.GetComponent<CanvasScaler>();
        // Portrait screens scale to width (0), landscape screens to height (1).
        Scaler.matchWidthOrHeight = Screen.width < Screen.height ? 0 : 1;
    }

    void Start()
    {
        // The panel starts hidden; Awake already made BtnOpen visible.
        LogNode.SetActive(false);
    }

    void OnDestroy()
    {
        // Drops the callbacks so the scroll view stops calling back into this object.
        LogScrollView.LoadFunc = null;
        LogScrollView.UpdateFunc = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Entries queued by Log are handled here in arrival order, each through LogImpl.
        if (m_LogDatas.AnyData())
        {
            m_LogDatas.ForEach(LogImpl);
        }
    }

    // 外部接口 ========================================
    public void Clean()
    {
        OnClickBtnClean();
    }

    // 设置Print
    static public void SetPrint(string _Key, string _Value)
    {
        // Does nothing until Ins has been read, since only that getter sets m_Ins.
        if (null == m_Ins) return;

        // Each key gets one PrintItem under PrintTrans; later calls with the same key update that
        // item in place.
        if (LogData._Data.m_Prints.ContainsKey(_Key))
        {
            LogData._Data.m_Prints[_Key].Set(_Value);
        }
        else
        {
            UnityEngine.Object Prefab = Resources.Load("PrintItem");
            GameObject Obj = GameObject.Instantiate(Prefab) as GameObject;
            var Item = Obj.GetComponent<PrintItem>();
            Item.transform.SetParent(Ins.PrintTrans);
            Item.transform.localScale = Vector3.one;
            Item.Print(_Key, _Value);
            LogData._Data.m_Prints[_Key] = Item;
        }
    }

    // 接受Log
    public void Log(LogItemData _Item)
    {
        // Only enqueues; counting, filtering and display happen later in Update through LogImpl.
        m_LogDatas.Push(_Item);
    }


    // 线程函数 ========================================
    // 打印至屏幕
    void LogImpl(LogItemData LogItem)
    {
        // 存储数据
        LogData._Data._iLevelNum[(int)LogItem._Level]++;
        // Every entry counts toward its level whether or not it passes the filter, and LevelNum
        // reads that count back from LogData.
        LevelNum(LogItem._Level, LogData._Data._iLevelNum[(int)LogItem._Level]);

        LogData._Data.m_ShowLists.Add(LogItem);
        // At 50000 stored entries, the oldest 25000 are dropped.
        if (LogData._Data.m_ShowLists.Count >= c_LogNum)
            LogData._Data.m_ShowLists.RemoveRange(0, c_LogNum / 2);

        // 不显示
        if (!FilterItem(LogItem)) return;

        // 刷新列表
        LogData._Data.m_FilterLists.Add(LogItem);
        // When the filtered list reaches 50000, the scroll view is cleared, the oldest 25000
        // filtered entries are dropped, the level counts are rebuilt from the remaining filtered
        // entries only, and every remaining row is added again.
        if (LogData._Data.m_FilterLists.Count >= c_LogNum)
        {
            LogScrollView.Clear();
            LogData._Data.m_FilterLists.RemoveRange(0, c_LogNum / 2);
            LogData._Data._iLevelNum[(int)DebugLogLevel.Trace] = 0;
            LogData._Data._iLevelNum[(int)DebugLogLevel.Debug] = 0;
            LogData._Data._iLevelNum[(int)DebugLogLevel.Info] = 0;
            LogData._Data._iLevelNum[(int)DebugLogLevel.Error] = 0;

            // 重新统计
            int iCount = LogData._Data.m_FilterLists.Count;
            for (int i = 0; i < iCount; ++i)
            {
                LogData._Data._iLevelNum[(int)LogData._Data.m_FilterLists[i]._Level]++;
            }
            LevelNum(DebugLogLevel.Trace, LogData._Data._iLevelNum[(int)DebugLogLevel.Trace]);
            LevelNum(DebugLogLevel.Debug, LogData._Data._iLevelNum[(int)DebugLogLevel.Debug]);
            LevelNum(DebugLogLevel.Info, LogData._Data._iLevelNum[(int)DebugLogLevel.Info]);
            LevelNum(DebugLogLevel.Error, LogData._Data._iLevelNum[(int)DebugLogLevel.Error]);

            // Re-adds rows 1 to the new count, for example 25000 right after trimming.
            LogScrollView.Add(LogData._Data.m_FilterLists.Count);
        }
        else LogScrollView.Add(1);
    }

    // 初始化函数 ========================================
    // 创建GameObject
    LogScrollViewItem LoadLogItem(int _iIndex)
    {
        // _iIndex is the 1-based row from LogScrollViewEx, hence the -1; the last argument is true
        // on odd rows, so the flag alternates from row to row.
        UnityEngine.Object Prefab = Resources.Load("LogItem");
        GameObject Obj = GameObject.Instantiate(Prefab) as GameObject;
        LogItem Item = Obj.GetComponent<LogItem>();
        LogItemData Data = LogData._Data.m_FilterLists[_iIndex - 1];

        // Hands SetStack to the item so that selecting it can show the entry's stack.
        Item.SelectFunc = SetStack;
        Item.Set(Data._Log, Data._Level.ToString(), Data._Tag, Data._Time, _iIndex % 2 != 0);
        return Item;
    }

    // 刷新GameObject
    void UpdateItem(LogScrollViewItem _Item)
    {
        // The cast relies on every pooled row coming from LoadLogItem, which returns a LogItem.
        LogItem Child = (LogItem)_Item;
        string StrName = string.Format("Item{0:D3},Data{1:D3}", Child.ItemIndex, Child.DataIndex);    // 调试观察命名

        _Item.gameObject.name = StrName;
        // Rebinds the recycled item to row DataIndex, which is 1-based as in LoadLogItem.
        LogItemData Data = LogData._Data.m_FilterLists[_Item.DataIndex - 1];
        Child.Set(Data._Log, Data._Level.ToString(), Data._Tag, Data._Time, Child.DataIndex % 2 != 0);
    }


    // 实例函数 ========================================
    // 选中按钮设置颜色
    private void SelectBtn(Button _Btn, bool _IsSelect)
    {
        // Shown levels get a lighter grey normal colour and hidden levels a darker grey; the image
        // tint is white either way.
        if (_IsSelect)
        {
            _Btn.image.color = Color.white;
            Color NormalColor = new Color(0.392f, 0.392f, 0.392f);
            ColorBlock CBlock = _Btn.colors;
            CBlock.normalColor = NormalColor;
            _Btn.colors = CBlock;
        }
        else
        {
            _Btn.image.color = Color.white;
            Color NormalColor = new Color(0.176f, 0.176f, 0.176f);
            ColorBlock CBlock = _Btn.colors;
            CBlock.normalColor = NormalColor;
            _Btn.colors = CBlock;
        }
    }

    private void OnClickBtnClean()
    {
        // Empties the view, both stored lists and all four counters, then refreshes the labels so
        // they show no counts.
        LogScrollView.Clear();

        LogData._Data.m_ShowLists.Clear();
        LogData._Data.m_FilterLists.Clear();
        LogData._Data._iLevelNum[(int)DebugLogLevel.Trace] = 0;
        LogData._Data._iLevelNum[(int)DebugLogLevel.Debug] = 0;
        LogData._Data._iLevelNum[(int)DebugLogLevel.Info] = 0;
        LogData._Data._iLevelNum[(int)DebugLogLevel.Error] = 0;

        LevelNum(DebugLogLevel.Trace, LogData._Data._iLevelNum[(int)DebugLogLevel.Trace]);
        LevelNum(DebugLogLevel.Debug, LogData._Data._iLevelNum[(int)DebugLogLevel.Debug]);
        LevelNum(DebugLogLevel.Info, LogData._Data._iLevelNum[(int)DebugLogLevel.Info]);
        LevelNum(DebugLogLevel.Error, LogData._Data._iLevelNum[(int)DebugLogLevel.Error]);
    }
    private void OnClickBtnCollapse() { UnityEngine.Debug.Log("Click BtnCollapse."); }
    private void OnClickBtnSetting() { UnityEngine.Debug.Log("Click BtnSetting."); }
    private void OnClickBtnPolicy() { UnityEngine.Debug.Log("Click BtnPolicy."); }
    /// <summary>
    /// Hides the panel and shows the open button again, the same state as after Start.
    /// </summary>
    private void OnClickBtnClose()
    {
        LogNode.SetActive(false);
        BtnOpen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each level button flips its show flag, recolours itself, then rebuilds the filtered list.
    /// </summary>
    private void OnClickBtnTrace()  // 选中等级
    {
        LogData._Data._IsLevelShow[(int)DebugLogLevel.Trace] = !LogData._Data._IsLevelShow[(int)DebugLogLevel.Trace];
        SelectBtn(BtnArray[5], LogData._Data._IsLevelShow[(int)DebugLogLevel.Trace]);
        FilterList();
    }
    private void OnClickBtnDebug()  // 选中等级
    {
        LogData._Data._IsLevelShow[(int)DebugLogLevel.Debug] = !LogData._Data._IsLevelShow[(int)DebugLogLevel.Debug];
        SelectBtn(BtnArray[6], LogData._Data._IsLevelShow[(int)DebugLogLevel.Debug]);
        FilterList();
    }
    private void OnClickBtnInfo()   // 选中等级
    {
        LogData._Data._IsLevelShow[(int)DebugLogLevel.Info] = !LogData._Data._IsLevelShow[(int)DebugLogLevel.Info];
        SelectBtn(BtnArray[7], LogData._Data._IsLevelShow[(int)DebugLogLevel.Info]);
        FilterList();
    }
    private void OnClickBtnError()  // 选中等级
    {
        LogData._Data._IsLevelShow[(int)DebugLogLevel.Error] = !LogData._Data._IsLevelShow[(int)DebugLogLevel.Error];
        SelectBtn(BtnArray[8], LogData._Data._IsLevelShow[(int)DebugLogLevel.Error]);
        FilterList();
    }

    // 开启打开输出按钮
    private void OnClickBtnOpen()
    {
        // Clicks more than 0.3 s apart restart the count at 1. Example: six clicks each under 0.3
        // s apart count 1 to 6, and the sixth exceeds c_iClickCount and opens the panel.
        if ((Time.realtimeSinceStartup - m_fLastClick) > 0.3f)
        {
            m_iClickTimes = 1;
        }
        else
        {
            if (++m_iClickTimes > c_iClickCount)
            {
                LogNode.SetActive(true);
                BtnOpen.gameObject.SetActive(false);
            }
        }

        // Recorded on every click, so each click is timed against the one before it.
        m_fLastClick = Time.realtimeSinceStartup;
    }

    // 输入过滤
    void OnEndEditFilter(string _Str)
    {
        UnityEngine.Debug.Log("Filter = " + _Str);
        // Stored in LogData, so FilterItem also applies it to entries that arrive later.
        LogData._Data._StrFilter = _Str;
        FilterList();
    }

    // 设置Stack
    public void SetStack(int _iDataIndex)
    {
        // Uses _iDataIndex directly as an index into m_FilterLists, and puts a separator line
        // after each line break of the stack.
        TextStack.text = LogData._Data.m_FilterLists[_iDataIndex]._Stack.Replace("\n", "\n========================\n");
    }

    public void LevelNum(DebugLogLevel _Level, int _Num = 1)
    {
        int Index = (int)_Level;
        int iNum = LogData._Data._iLevelNum[Index];
        // Counts over 9999 show as 9999+ and zero shows no number; for example, 12 Error entries
        // read Error 12 inside a Unity rich-text colour tag from LogUtil.Leve2Color. The count
        // comes from LogData, not from _Num.
        string Num = iNum > 9999 ? " 9999+" : (iNum == 0 ? "" : " " + iNum);
        string LevelStr = LogUtil.Leve2Color(_Level.ToString());
        TextLevel[Index].text = "<Color=" + LevelStr + ">" + _Level.ToString() + Num + "</Color>";
    }

    // 筛选
    bool FilterItem(LogItemData _Log)
    {
        string StrFilter = LogData._Data._StrFilter;
        // A non-empty filter must appear, case-sensitively, in the message, tag or time; an empty
        // filter lets every entry through to the level check.
        if ("" != StrFilter && !_Log._Log.Contains(StrFilter) && !_Log._Tag.Contains(StrFilter) && !_Log._Time.Contains(StrFilter)) return false;   // 输入框

        // The entry's level must then have its show flag set; any other level value returns false.
        if (LogData._Data._IsLevelShow[(int)DebugLogLevel.Trace] && DebugLogLevel.Trace == _Log._Level) return true;       // 筛选按钮
        else if (LogData._Data._IsLevelShow[(int)DebugLogLevel.Debug] && DebugLogLevel.Debug == _Log._Level) return true;
        else if (LogData._Data._IsLevelShow[(int)DebugLogLevel.Info] && DebugLogLevel.Info == _Log._Level) return true;
        else if (LogData._Data._IsLevelShow[(int)DebugLogLevel.Error] && DebugLogLevel.Error == _Log._Level) return true;
        return false;
    }
    /// <summary>
    /// Rebuilds the view from scratch: it counts every stored entry per level whatever the filter,
    /// keeps only those FilterItem accepts, and re-adds them all to the scroll view.
    /// </summary>
    void FilterList()
    {
        // 清空数据
        LogScrollView.Clear();
        LogData._Data._iLevelNum[(int)DebugLogLevel.Trace] = 0;
        LogData._Data._iLevelNum[(int)DebugLogLevel.Debug] = 0;
        LogData._Data._iLevelNum[(int)DebugLogLevel.Info] = 0;
        LogData._Data._iLevelNum[(int)DebugLogLevel.Error] = 0;
        LogData._Data.m_FilterLists.Clear();

        // 重新过滤
        foreach (var Value in LogData._Data.m_ShowLists)
        {
            LogData._Data._iLevelNum[(int)Value._Level]++;
            if (!FilterItem(Value)) continue;
            LogData._Data.m_FilterLists.Add(Value);
        }

        // 刷新图标数据
        LevelNum(DebugLogLevel.Trace, LogData._Data._iLevelNum[(int)DebugLogLevel.Trace]);
        LevelNum(DebugLogLevel.Debug, LogData._Data._iLevelNum[(int)DebugLogLevel.Debug]);
        LevelNum(DebugLogLevel.Info, LogData._Data._iLevelNum[(int)DebugLogLevel.Info]);
        LevelNum(DebugLogLevel.Error, LogData._Data._iLevelNum[(int)DebugLogLevel.Error]);

        LogScrollView.Add(LogData._Data.m_FilterLists.Count);
    }
}
