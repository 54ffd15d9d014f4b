// Stand-in for the UI sample's DragMe (global namespace): dragging a UI image makes an icon copy of
// its sprite that follows the pointer, one per pointer; ending the drag destroys the icon.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragMe : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    protected Dictionary<int, GameObject> m_DraggingIcons = new Dictionary<int, GameObject>();

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas == null) return;
        var icon = new GameObject("icon");
        icon.transform.SetParent(canvas.transform, false);
        icon.transform.SetAsLastSibling();
        Image image = icon.AddComponent<Image>();
        image.sprite = GetComponent<Image>()?.sprite;
        m_DraggingIcons[eventData.pointerId] = icon;
        OnDrag(eventData);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (m_DraggingIcons.TryGetValue(eventData.pointerId, out GameObject icon) && icon != null)
            icon.transform.position = eventData.position;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (m_DraggingIcons.TryGetValue(eventData.pointerId, out GameObject icon) && icon != null) Destroy(icon);
        m_DraggingIcons[eventData.pointerId] = null;
    }
}
