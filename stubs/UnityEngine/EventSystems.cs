// Stands in for UnityEngine.EventSystems: the pointer handler interfaces Host.Tap and Host.Drag call,
// PointerEventData, and EventSystem.current.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem
    {
        static EventSystem s_Current;
        /// <summary>
        /// Creates an EventSystem when none is set, unlike Unity, where current stays null without
        /// one.
        /// </summary>
        public static EventSystem current { get => s_Current ??= new EventSystem(); internal set => s_Current = value; }
        public GameObject currentSelectedGameObject => null;
    }
}
