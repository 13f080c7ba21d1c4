// Plain stand-in for the Unity engine: the attributes the scripts carry (only RequireComponent acts: AddComponent adds what it names).
using System;

namespace UnityEngine
{
    /// <summary>Instantiate copies a private field that carries it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>AddComponent adds the named component first when the object lacks it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            this.requiredComponent = requiredComponent;
        }

        internal Type requiredComponent { get; private set; }
    }

    /// <summary>Editor menu placement (no effect).</summary>
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    /// <summary>Editor context menu entry (no effect).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    /// <summary>Editor slider range (no effect).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
