// Plain stand-in for the Unity engine: the base of the UI and event-system behaviours.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI behaviours.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start()
        {
        }
    }
}
