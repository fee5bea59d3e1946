// Stand-in for Unity's UI event system (UnityEngine.EventSystems): the pointer and drag handler
// interfaces. Nothing raycasts the UI here; the host or a test calls a handler with a PointerEventData.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    /// <summary>
    /// The data a pointer event carries. The game's handlers read the pointer from Input instead,
    /// so it holds nothing beyond the event system that made it.
    /// </summary>
    public class PointerEventData
    {
        private readonly EventSystem m_EventSystem;

        public PointerEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
