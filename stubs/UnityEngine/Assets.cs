// Plain stand-in for the Unity engine's asset types: text, sprite, audio and animation clips loaded from Resources.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A text file from Resources (.json).</summary>
    public class TextAsset : Object
    {
        private readonly string _text;

        internal TextAsset(string text)
        {
            _text = text;
        }

        public string text { get { return _text; } }
    }

    /// <summary>A picture from Resources; the art is a blank placeholder.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>A sound from Resources; no sound is played, only its length counts.</summary>
    public class AudioClip : Object
    {
        private float _length = 1f;

        public float length { get { return _length; } }
    }

    /// <summary>An animation clip from Resources or a layout: a length and the events added to it.</summary>
    public class AnimationClip : Object
    {
        // Replaced, not changed, on AddEvent, so a copy made by Instantiate keeps its own list.
        [SerializeField]
        internal AnimationEvent[] events = new AnimationEvent[0];

        public float length { get; private set; } = 1f;

        public void AddEvent(AnimationEvent evt)
        {
            var list = new List<AnimationEvent>(events);
            list.Add(evt);
            events = list.ToArray();
        }
    }

    /// <summary>A named call at a time into a clip.</summary>
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }
}
