/// <summary>
/// The app's log. Instance is never null: it is made on first use if Init has not run. Writing
/// the lines comes with the log work.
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

    public void Log(string msg, LogLevel level = LogLevel.Log, bool flag = false)
    {
    }
}
