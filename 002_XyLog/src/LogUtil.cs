/// <summary>
/// Helpers of the viewer.
/// </summary>
public class LogUtil
{
    /// <summary>
    /// The rich-text colour name of a DebugLogLevel's name; an unknown name is white.
    /// </summary>
    public static string Leve2Color(string _Level)
    {
        switch (_Level)
        {
            case "Trace": return "grey";
            case "Info": return "green";
            case "Error": return "red";
            default: return "white";
        }
    }
}
