// Plain stand-in for the Unity engine's animation components: Animator and Animation play their clips' timing and events; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the parameters and the state last played. Each frame the engine advances layer 0 through its
    /// listed states: one whose parameter is on is entered (a trigger is used up), its clip's events are
    /// sent to the object's behaviours at their times, and at the clip's end the layer goes back to the
    /// state it came from. An Animator with no states listed changes state only through Play.
    /// </summary>
    public class Animator : Behaviour
    {
        private Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private HashSet<int> _triggers = new HashSet<int>();
        private Dictionary<int, int> _states = new Dictionary<int, int>();
        /// <summary>State machine behaviours; they get the enter and exit of every state.</summary>
        [SerializeField]
        private List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        /// <summary>The states of layer 0, each a clip named after the state and the parameter that enters it.</summary>
        [SerializeField]
        private List<AnimationClip> states = new List<AnimationClip>();
        private AnimationClip _playing;
        private float _playTime;
        private int _cameFrom;

        /// <summary>A stable hash of a parameter or state name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
                hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        public void SetBool(int id, bool value) { _bools[id] = value; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

        public bool GetBool(int id)
        {
            bool value;
            return _bools.TryGetValue(id, out value) && value;
        }

        public void SetTrigger(int id)
        {
            _bools[id] = true;
            _triggers.Add(id);
        }

        public void ResetTrigger(int id) { _bools[id] = false; }

        public void Play(string stateName, int layer)
        {
            var info = GetCurrentAnimatorStateInfo(layer);
            if (_states.ContainsKey(layer))
                foreach (var b in behaviours)
                    b.OnStateExit(this, info, layer);
            _cameFrom = info.shortNameHash;
            _states[layer] = StringToHash(stateName);
            _playing = states.Find(c => c.name == stateName);
            _playTime = 0f;
            info = GetCurrentAnimatorStateInfo(layer);
            foreach (var b in behaviours)
                b.OnStateEnter(this, info, layer);
        }

        /// <summary>One frame of layer 0: enters a listed state whose parameter is on, or plays on the one entered.</summary>
        internal void Advance(float deltaTime)
        {
            if (_playing == null)
            {
                var entered = states.Find(c => GetBool(StringToHash(c.name)));
                if (entered == null)
                    return;
                int id = StringToHash(entered.name);
                if (_triggers.Contains(id))
                    ResetTrigger(id);
                Play(entered.name, 0);
            }
            var clip = _playing;
            float from = _playTime;
            _playTime += deltaTime;
            bool ended = _playTime >= clip.length;
            foreach (var e in clip.events)
                if (e.time >= from && (e.time < _playTime || ended))
                    gameObject.SendMessage(e.functionName, e.stringParameter);
            if (!ended || _playing != clip)
                return;
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in behaviours)
                b.OnStateExit(this, info, 0);
            _states[0] = _cameFrom;
            _playing = null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            _states.TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo(hash);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var b in behaviours)
            {
                var t = b as T;
                if (t != null)
                    return t;
            }
            return null;
        }
    }

    /// <summary>The state an Animator layer is in: the hash of the state's own name, as Unity's shortNameHash.</summary>
    public struct AnimatorStateInfo
    {
        private readonly int _shortNameHash;

        internal AnimatorStateInfo(int shortNameHash)
        {
            _shortNameHash = shortNameHash;
        }

        public int shortNameHash { get { return _shortNameHash; } }
    }

    /// <summary>Receives the state changes of an Animator.</summary>
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Plays its clips by name on the game clock: a clip plays for its length divided by its state's speed,
    /// and a queued clip starts when the one before it ends.
    /// </summary>
    public class Animation : Behaviour
    {
        /// <summary>The clip Play() plays.</summary>
        public AnimationClip clip;
        /// <summary>The clips that can be played by name.</summary>
        [SerializeField]
        private List<AnimationClip> animations = new List<AnimationClip>();
        private Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private List<AnimationState> _playing = new List<AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (_states.TryGetValue(name, out state))
                    return state;
                AnimationClip found = clip != null && clip.name == name ? clip : null;
                foreach (var c in animations)
                    if (found == null && c != null && c.name == name)
                        found = c;
                if (found == null)
                    return null;
                state = new AnimationState(found);
                _states[name] = state;
                return state;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (var s in _playing)
                    if (s.IsPlayingAt(Time.time))
                        return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            var state = this[name];
            return state != null && _playing.Contains(state) && state.IsPlayingAt(Time.time);
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
                return false;
            _playing.Clear();
            state.start = Time.time;
            _playing.Add(state);
            return true;
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength)
        {
            var state = this[animation];
            if (state == null)
                return null;
            _playing.Remove(state);
            float start = Time.time;
            foreach (var s in _playing)
                start = Mathf.Max(start, s.end);
            _playing.RemoveAll(s => s.end <= Time.time);
            state.start = start;
            _playing.Add(state);
            return state;
        }
    }

    /// <summary>One clip of an Animation and how it plays.</summary>
    public class AnimationState
    {
        private readonly AnimationClip _clip;
        internal float start;

        internal AnimationState(AnimationClip clip)
        {
            _clip = clip;
        }

        public float speed { get; set; } = 1f;

        internal float end { get { return speed > 0f ? start + _clip.length / speed : float.PositiveInfinity; } }

        internal bool IsPlayingAt(float time) { return time >= start && time < end; }
    }
}
