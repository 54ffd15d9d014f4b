using UnityEngine;

/// <summary>
/// ARCamera is first, so it is the default of an unset field.
/// </summary>
public enum GuideType
{
    ARCamera,   // 目标
    ARRoom,// 房屋
}
