/*
 * Logging entry points that do nothing: every method has an empty body and is marked Conditional
 * on DEBUG. Calls to them, including the evaluation of their arguments, are removed when the
 * calling code is compiled without that symbol.
 */
using System.Diagnostics;
    
public class DebugEx
{
    /// <summary>
    /// The defaults let MG call Init() with no arguments.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Init(string Project = "Demo", string Role = "Demo", string ID = "ID")
    {}
    [Conditional("DEBUG")]
    public static void Release()
    {}

    [Conditional("DEBUG")]
    public static void Print(string _Key, string _Value)
    {}
    
    [Conditional("DEBUG")]
    public static void Debug(string _StrLog)
    {}
    [Conditional("DEBUG")]
    public static void Info(string _StrLog)
    {}
    [Conditional("DEBUG")]
    public static void Error(string _StrLog)
    {}
    [Conditional("DEBUG")]
    public static void Debug(object _strFormat, params object[] _Args)
    {}
    [Conditional("DEBUG")]
    public static void Info(object _strFormat, params object[] _Args)
    {}
    [Conditional("DEBUG")]
    public static void Error(object _strFormat, params object[] _Args)
    {}

    [Conditional("DEBUG")]
    public static void PTrace(string _Log)
    {}
    [Conditional("DEBUG")]
    public static void DTrace(string _Log)
    {}
    [Conditional("DEBUG")]
    public static void YHTrace(string _Log)
    {}
    [Conditional("DEBUG")]
    public static void XTrace(string _Log)
    {}
    
}
