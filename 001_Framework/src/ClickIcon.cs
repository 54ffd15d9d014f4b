/*
 * Forwards a pointer press on this UI element to whatever callback is in OnClickFunc; with none
 * set, the press is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Framework;

public class ClickIcon : MonoBehaviour, IPointerDownHandler
{
    public delegate void OnClickDelegate();
    public OnClickDelegate OnClickFunc;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClickFunc != null)
        {
            OnClickFunc();
        }
    }
}
