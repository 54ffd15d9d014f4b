/*
 * Forwards Lean Touch selection changes to the static onTouchSelect delegate. A selection passes
 * the first selectable's transform, and a deselect or an empty touch passes null.
 */
using Lean.Touch;
using UnityEngine;

public class CustomTouch : MonoBehaviour
{
    private LeanSelectByFinger _select;
    public static OnTouchSelect onTouchSelect;

    private void Awake()
    {
        _select = gameObject.GetComponent<LeanSelectByFinger>();
    }

    public void OnSelect()
    {
        TouchEvent(_select.Selectables[0].transform);
    }

    public void OnDeselect()
    {
        TouchEvent(null);
    }
    
    public void OnNothing()
    {
        TouchEvent(null);
    }

    void TouchEvent(Transform curr)
    {
        onTouchSelect?.Invoke(curr);
    }
}
