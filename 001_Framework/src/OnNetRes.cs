/// <summary>
/// HttpHelper's answer: the status code, and the body or the error text.
/// </summary>
public delegate void OnNetRes(NetRes res);
