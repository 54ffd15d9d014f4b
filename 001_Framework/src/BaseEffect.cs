/*
 * Base class for effects driven by the editor's global play and stop events.
 */
using UnityEngine;
using LitJson;
using Lean.Common;
using LeanTouch = Lean.Touch.LeanTouch;


public class BaseEffect : MonoBehaviour
{
    public bool isPlay;
    public bool isInit;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDestroy keeps the delegates in pairs, so overrides
    /// must call base.
    /// </summary>
    public virtual void Awake()
    {
        EditorMG._g_Play += Play;
        EditorMG._g_Stop += Stop;
    }

    public virtual void Start()
    {
    }

    public virtual void Play()
    {
    }

    public virtual void Stop()
    {
    }

    public virtual void OnClickThis() { }

    public virtual void OnDestroy()
    {
        EditorMG._g_Play -= Play;
        EditorMG._g_Stop -= Stop;
    }
}
