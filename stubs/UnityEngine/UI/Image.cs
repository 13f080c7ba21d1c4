// Plain stand-in for the Unity engine: the UI image.
namespace UnityEngine.UI
{
    /// <summary>An image showing a sprite, filled to fillAmount (0..1).</summary>
    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
