// Stand-in for Unity's UI event system (UnityEngine.EventSystems): the pointer event data and the
// handler interfaces. No input module sends events here: a test calls a handler with the data.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
