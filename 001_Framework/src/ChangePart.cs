//自定义变形事件
using System.Diagnostics.Tracing;
using UnityEngine;

/// <summary>
/// Delegate type taking one string; any method with that signature can be attached to it.
/// </summary>
public delegate void ChangePart(string str);
