// Plain stand-in for the Unity engine's renderers and materials: colours are stored; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Draws nothing; holds the material the code colours.</summary>
    public class Renderer : Component
    {
        private Material _material;

        /// <summary>This renderer's own material, copied on first use (also after the renderer was copied).</summary>
        public Material material
        {
            get
            {
                if (_material == null || _material.owner != this)
                {
                    _material = _material == null ? new Material() : new Material(_material);
                    _material.owner = this;
                }
                return _material;
            }
        }
    }

    /// <summary>A renderer of a skinned mesh.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }

    /// <summary>Named colour properties.</summary>
    public class Material : Object
    {
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        internal Renderer owner;

        internal Material()
        {
        }

        internal Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public void SetColor(string name, Color value) { _colors[name] = value; }

        public Color GetColor(string name)
        {
            Color value;
            _colors.TryGetValue(name, out value);
            return value;
        }
    }
}
