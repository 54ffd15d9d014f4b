namespace Framework
{
    /// <summary>
    /// Single instance made with new. Ins is the same instance as Single with NewCreator.
    /// </summary>
    public class Singleton<T> : Single<T, NewCreator<T>> where T : new()
    {
    }

    /// <summary>
    /// The same instance again, under the one-argument name.
    /// </summary>
    public class Single<T> : Single<T, NewCreator<T>> where T : new()
    {
    }
}
