using UnityEngine;

/// <summary>
/// _Data is typed as object, so a handler must cast it to whatever the sender passed for that
/// _Type.
/// </summary>
public interface IHandler<T>
{
    /// <summary>
    /// 处理通知
    /// </summary>
    void Handle(T _Type, object _Data);
}
