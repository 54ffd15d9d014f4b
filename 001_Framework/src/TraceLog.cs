using UnityEngine;

/// <summary>
/// The app's log. Instance is never null: it is made on first use if Init has not run. Each line
/// goes to Unity's console and to the on-screen viewer of 002_XyLog (ScreenLog), which shows it
/// from the next frame.
/// </summary>
public class TraceLog
{
    private static TraceLog s_Instance;
    public static TraceLog Instance
    {
        get
        {
            if (null == s_Instance)
                Init();
            return s_Instance;
        }
    }

    public static void Init()
    {
        if (null == s_Instance)
            s_Instance = new TraceLog();
    }

    /// <summary>
    /// Errors go to Debug.LogError and carry the stack to the viewer; Trace and Log go to Debug.Log
    /// and show as the viewer's Trace and Debug levels. The flag has no effect.
    /// </summary>
    public void Log(string msg, LogLevel level = LogLevel.Log, bool flag = false)
    {
        LogItemData Item = new LogItemData();
        Item._Log = msg ?? "Null";             // as the console shows a null message
        Item._Tag = "";
        Item._Time = System.DateTime.Now.ToString("HH:mm:ss.fff");
        Item._Stack = "";
        if (LogLevel.Error == level)
        {
            Debug.LogError(msg);
            Item._Level = DebugLogLevel.Error;
            Item._Stack = System.Environment.StackTrace;
        }
        else
        {
            Debug.Log(msg);
            Item._Level = LogLevel.Trace == level ? DebugLogLevel.Trace : DebugLogLevel.Debug;
        }
        ScreenLog.Ins.Log(Item);
    }
}
