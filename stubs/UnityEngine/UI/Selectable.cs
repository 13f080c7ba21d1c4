// Plain stand-in for the Unity engine: the selectable UI control.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A control that can be interactable and selected in the event system.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Makes this object the current event system's selection.</summary>
        public void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }
}
