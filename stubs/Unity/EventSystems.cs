// Stand-in for Unity's UI event system interfaces (UnityEngine.EventSystems); the host calls the handlers directly.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    /// <summary>A pointer event in screen pixels; the host fills it in.</summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
