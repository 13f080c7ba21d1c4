// Plain stand-in for the Unity engine: event-system event data and raycast results.
namespace UnityEngine.EventSystems
{
    /// <summary>Data of an event, tied to the event system whose selection it can change.</summary>
    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        /// <summary>The event system's selected object.</summary>
        public GameObject selectedObject
        {
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set
            {
                if (m_EventSystem != null)
                {
                    m_EventSystem.SetSelectedGameObject(value);
                }
            }
        }
    }

    /// <summary>A pointer (touch or mouse) event: which pointer, where on the screen, and what it hit.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }

        /// <summary>Screen position in pixels.</summary>
        public Vector2 position { get; set; }

        /// <summary>Screen movement since the last event, in pixels.</summary>
        public Vector2 delta { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    /// <summary>What a raycaster hit.</summary>
    public struct RaycastResult
    {
        public Vector3 worldPosition;

        public GameObject gameObject { get; set; }
    }
}
