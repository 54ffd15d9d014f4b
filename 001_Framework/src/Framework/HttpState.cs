namespace Framework
{
    public enum HttpState
    {
        None = 0,       // 空闲
        Doing = 1,      // 访问中
    }

    /// <summary>
    /// Success callbacks get the finished UnityWebRequest; failure callbacks get null.
    /// </summary>
    public delegate void OnHttpCallBack(object _Obj);
}
