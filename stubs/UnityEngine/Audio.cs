// Plain stand-in for the Unity engine's audio: no sound is made; a source only knows what it plays and for how long.
namespace UnityEngine
{
    /// <summary>
    /// Plays a clip on the unscaled clock: it is playing for the clip's length after Play, always while it loops,
    /// and never while it is disabled or inactive.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        private bool _played;
        private float _playingUntil = float.NegativeInfinity;

        public bool isPlaying
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                    return false;
                return (_played && loop) || Time.unscaledTime < _playingUntil;
            }
        }

        public void Play()
        {
            if (clip == null)
                return;
            _played = true;
            _playingUntil = Time.unscaledTime + clip.length;
        }

        /// <summary>A one-shot mixes over what plays, so it only lengthens the time the source is playing.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
                _playingUntil = Mathf.Max(_playingUntil, Time.unscaledTime + clip.length);
        }
    }

    /// <summary>The listener; its static volume is the master volume.</summary>
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
