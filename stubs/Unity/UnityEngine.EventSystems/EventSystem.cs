// Stand-in for Unity's EventSystems: UIBehaviour, pointer event data, the handler interfaces and EventTrigger (no raycasting; callers raise the events).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 delta { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    /// <summary>Imported statically by the app; none of its members are used.</summary>
    public class EventTrigger : MonoBehaviour { }
}
