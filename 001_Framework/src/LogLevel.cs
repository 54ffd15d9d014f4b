/// <summary>
/// The levels TraceLog's callers log at.
/// </summary>
public enum LogLevel
{
    Trace,
    Log,
    Error,
}
