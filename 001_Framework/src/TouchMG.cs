/*
 * Turns the CameraCtl singleton off while a finger selection is active, and back on when it is
 * deselected or nothing is selected, so the camera control is off only during a selection.
 */
using UnityEngine;
using Lean.Touch;
using Framework;

public class TouchMG : MonoBehaviour
{
    public LeanSelectByFinger m_Select;

    // Use this for initialization
    void Awake()
    {
        m_Select = gameObject.GetComponent<LeanSelectByFinger>();
    }

    public void OnSelect()
    {
        Single<CameraCtl, ScriptMGCreator<CameraCtl>>.Ins.enabled = false;
    }

    public void OnDeselect()
    {
        Single<CameraCtl, ScriptMGCreator<CameraCtl>>.Ins.enabled = true;
    }

    public void OnNothing()
    {
        Single<CameraCtl, ScriptMGCreator<CameraCtl>>.Ins.enabled = true;
    }

}
