using System.Collections.Generic;

/// <summary>
/// The viewer's one shared store. The level arrays are indexed by DebugLogLevel; every level
/// starts shown and the filter starts empty.
/// </summary>
public class LogData
{
    public static LogData _Data = new LogData();

    public bool[] _IsLevelShow = new bool[] { true, true, true, true };
    public int[] _iLevelNum = new int[4];
    public string _StrFilter = "";
    public List<LogItemData> m_ShowLists = new List<LogItemData>();
    public List<LogItemData> m_FilterLists = new List<LogItemData>();
    public Dictionary<string, PrintItem> m_Prints = new Dictionary<string, PrintItem>();
}
