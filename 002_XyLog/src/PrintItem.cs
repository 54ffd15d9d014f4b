using UnityEngine;

/// <summary>
/// One key and value line of the print panel. Only the members ScreenLog uses are declared here;
/// the behaviour comes with the log work.
/// </summary>
public class PrintItem : MonoBehaviour
{
    public void Print(string _Key, string _Value)
    {
    }

    public void Set(string _Value)
    {
    }
}
