/*
 * Holds one log entry's message, tag, time, stack trace and level as plain fields.
 */
using UnityEngine.Networking;

public class LogItemData
{
    public string _Log;
    public string _Tag;
    public string _Time;
    public string _Stack;
    public DebugLogLevel _Level;
}
