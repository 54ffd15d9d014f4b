namespace Framework
{
    /// <summary>
    /// System messages carried by MsgBus. No sender posts one yet.
    /// </summary>
    public enum SysEvent
    {
    }
}
