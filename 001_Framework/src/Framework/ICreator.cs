namespace Framework
{
    /// <summary>
    /// Makes the instance a Single holds; _Name names the host object for creators that use one.
    /// </summary>
    public interface ICreator<T>
    {
        T Create(string _Name = "");
    }
}
