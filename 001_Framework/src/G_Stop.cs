// 连拍 闪烁特效播放
using System.Diagnostics.Tracing;
using UnityEngine;

/// <summary>
/// Takes no arguments. G_Play is the matching start signal.
/// </summary>
public delegate void G_Stop();
