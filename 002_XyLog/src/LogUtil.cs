/// <summary>
/// Helpers of the viewer. The colours per level come with the log work.
/// </summary>
public class LogUtil
{
    public static string Leve2Color(string _Level)
    {
        return "white";
    }
}
