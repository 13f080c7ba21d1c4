// Plain stand-in for the Unity engine: the UI scroll view (plain state; nothing scrolls by itself).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scroll view over content, seen through this object's own rectangle.</summary>
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic
        }

        /// <summary>The scrolled content.</summary>
        public RectTransform content { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public MovementType movementType { get; set; } = MovementType.Elastic;

        /// <summary>Scroll speed in units per second, kept for whoever eases the content.</summary>
        public Vector2 velocity { get; set; }

        protected RectTransform viewRect { get { return GetComponent<RectTransform>(); } }

        protected void SetContentAnchoredPosition(Vector2 position)
        {
            content.anchoredPosition = position;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData data)
        {
        }
    }
}
