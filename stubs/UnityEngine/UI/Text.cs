// Plain stand-in for the Unity engine: the UI text label.
namespace UnityEngine.UI
{
    /// <summary>A text label.</summary>
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
