// Plain stand-in for the Unity engine: the 2D rectangle.
namespace UnityEngine
{
    /// <summary>A 2D rectangle from a position and a size.</summary>
    public struct Rect
    {
        Vector2 m_Position;
        Vector2 m_Size;

        public Rect(Vector2 position, Vector2 size)
        {
            m_Position = position;
            m_Size = size;
        }

        public float width { get { return m_Size.x; } }

        public float height { get { return m_Size.y; } }
    }
}
