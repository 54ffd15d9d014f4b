// 连拍 闪烁特效播放
using System.Diagnostics.Tracing;
using UnityEngine;

/// <summary>
/// Takes no arguments. G_Stop is the matching stop signal.
/// </summary>
public delegate void G_Play();
