// Plain stand-in for the Unity engine: the UI graphic (stores its colour; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element that would be drawn in a colour.</summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
