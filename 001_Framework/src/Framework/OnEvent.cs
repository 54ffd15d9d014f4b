namespace Framework
{
    /// <summary>
    /// A per-type bus callback; _Data is whatever the sender passed.
    /// </summary>
    public delegate void OnEvent(object _Data);
}
