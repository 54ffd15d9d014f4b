namespace Framework
{
    /// <summary>
    /// An object a Pool closes when the pool itself is closed.
    /// </summary>
    public interface IClose
    {
        void Close();
    }
}
