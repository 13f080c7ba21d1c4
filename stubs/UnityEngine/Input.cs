// Plain stand-in for the Unity engine: input, given by the host (Input.PressKey).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The keys the code reads.</summary>
    public enum KeyCode
    {
        Escape = 27,
        UpArrow = 273
    }

    /// <summary>The phase of a touch: the game's TouchInput holds one, but nothing reads or sets a phase.</summary>
    public enum TouchPhase
    {
    }

    /// <summary>Keys and the mouse, as the host sets them.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        /// <summary>The host moves no mouse: the pointer reaches the scene through the event system.</summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        /// <summary>True during the frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        /// <summary>Stand-in API: presses the key for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            s_Pressed.Add(key);
        }

        /// <summary>At the start of a frame: the keys pressed since the last frame go down.</summary>
        internal static void BeginFrame()
        {
            s_Down.UnionWith(s_Pressed);
            s_Pressed.Clear();
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
        }

        internal static void Reset()
        {
            s_Pressed.Clear();
            s_Down.Clear();
        }
    }
}
