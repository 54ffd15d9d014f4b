/// <summary>
/// One row of the log list. Only the members ScreenLog uses are declared here; the row's
/// behaviour comes with the log work.
/// </summary>
public class LogItem : LogScrollViewItem
{
    public delegate void OnSelect(int _iDataIndex);
    public OnSelect SelectFunc = null;

    public void Set(string _Log, string _Level, string _Tag, string _Time, bool _IsOdd)
    {
    }
}
