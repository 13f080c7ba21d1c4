// Plain stand-in for the Unity engine: the UI canvas and canvas group.
namespace UnityEngine
{
    /// <summary>The root of a UI (nothing is drawn).</summary>
    public class Canvas : Behaviour
    {
    }

    /// <summary>The opacity of a UI subtree.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
