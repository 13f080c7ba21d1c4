// Plain stand-in for the Unity engine's particle system: it keeps its settings; no particles are made.
namespace UnityEngine
{
    /// <summary>Settings of an effect; duration is set in the layout (default 5 s).</summary>
    public class ParticleSystem : Component
    {
        public float duration { get; private set; } = 5f;
        public bool enableEmission { get; set; } = true;
        public float startSize { get; set; } = 1f;
    }
}
