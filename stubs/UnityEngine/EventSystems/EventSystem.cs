// Plain stand-in for the Unity engine: the event system (selection, and pointer events the host or a test gives).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Holds the selected object. <c>current</c> is the last event system enabled. There is no input
    /// module: the host and the tests send pointer events with the static helpers below.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        GameObject m_Selected;

        public static EventSystem current
        {
            get
            {
                s_Enabled.RemoveAll(e => e == null);
                return s_Enabled.Count == 0 ? null : s_Enabled[s_Enabled.Count - 1];
            }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        internal void SetSelectedGameObject(GameObject selected)
        {
            m_Selected = selected;
        }

        void OnEnable()
        {
            s_Enabled.Remove(this);
            s_Enabled.Add(this);
        }

        void OnDisable()
        {
            s_Enabled.Remove(this);
        }

        /// <summary>Pointer pointerId goes down on target, hitting worldPoint. False when no handler took it.</summary>
        public static bool PointerDown(GameObject target, Vector3 worldPoint, int pointerId = 0)
        {
            return Send<IPointerDownHandler>(target, Pointer(target, worldPoint, pointerId, Vector2.zero), (h, e) => h.OnPointerDown(e));
        }

        /// <summary>Pointer pointerId goes up on target, at worldPoint.</summary>
        public static bool PointerUp(GameObject target, Vector3 worldPoint, int pointerId = 0)
        {
            return Send<IPointerUpHandler>(target, Pointer(target, worldPoint, pointerId, Vector2.zero), (h, e) => h.OnPointerUp(e));
        }

        /// <summary>Pointer pointerId drags over target to worldPoint, having moved delta pixels.</summary>
        public static bool Drag(GameObject target, Vector3 worldPoint, Vector2 delta, int pointerId = 0)
        {
            return Send<IDragHandler>(target, Pointer(target, worldPoint, pointerId, delta), (h, e) => h.OnDrag(e));
        }

        /// <summary>Pointer 0 clicks target (at its position).</summary>
        public static bool Click(GameObject target)
        {
            return target != null && Send<IPointerClickHandler>(target, Pointer(target, target.transform.position, 0, Vector2.zero), (h, e) => h.OnPointerClick(e));
        }

        /// <summary>Event data as if the pointer's ray hit target at worldPoint; the screen position comes through Camera.main.</summary>
        static PointerEventData Pointer(GameObject target, Vector3 worldPoint, int pointerId, Vector2 delta)
        {
            PointerEventData data = new PointerEventData(current);
            data.pointerId = pointerId;
            data.delta = delta;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target, worldPosition = worldPoint };
            Camera camera = Camera.main;
            if (camera != null)
            {
                Vector3 viewport = camera.WorldToViewportPoint(worldPoint);
                data.position = new Vector2(viewport.x * Screen.width, viewport.y * Screen.height);
            }
            return data;
        }

        /// <summary>
        /// Calls the handler on every enabled component that implements it, on the active target or, when
        /// it has none, on its nearest parent that has one.
        /// </summary>
        static bool Send<T>(GameObject target, PointerEventData data, System.Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool handled = false;
                foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
                {
                    T handler = behaviour as T;
                    if (handler != null && behaviour.enabled)
                    {
                        call(handler, data);
                        handled = true;
                    }
                }
                if (handled)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
