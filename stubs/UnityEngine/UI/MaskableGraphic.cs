// Plain stand-in for the Unity engine: the maskable UI graphic.
namespace UnityEngine.UI
{
    /// <summary>A graphic that a mask could clip (no masking here).</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
