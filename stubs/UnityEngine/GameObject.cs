// Plain stand-in for the Unity engine: GameObject (components, activation, tag and layer, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// An object in the scene: a Transform and other components. Created while LoadingAsset is set it is a
    /// dormant asset (a prefab): no messages, not found, kept across scene loads.
    /// </summary>
    public class GameObject : Object
    {
        /// <summary>Set by the prefab reader while it builds an asset.</summary>
        internal static bool LoadingAsset;

        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset;
        internal bool activeSelfField = true;
        internal bool dontDestroyOnLoad;
        Transform m_Transform;

        public GameObject(string name)
        {
            this.name = name;
            isAsset = LoadingAsset;
            m_Transform = (Transform)AddComponentRaw(typeof(Transform));
            if (!isAsset)
                Engine.objects.Add(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_Transform.parent;
                return activeSelfField && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>A scene object that is active: it gets messages.</summary>
        internal bool isLive { get { return !isAsset && !destroyed && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
                return;
            activeSelfField = value;
            Engine.Activate(this);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(go => go && go.activeInHierarchy && go.tag == tag);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the component (and those its [RequireComponent] names first); on an active object it wakes at once.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.requiredComponent) == null)
                    AddComponent(r.requiredComponent);
            Component c = AddComponentRaw(componentType);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
                mb.Refresh();
            return c;
        }

        /// <summary>Adds the component without messages. A RectTransform takes the place of the Transform.</summary>
        internal Component AddComponentRaw(Type componentType)
        {
            bool isTransform = typeof(Transform).IsAssignableFrom(componentType);
            if (isTransform && m_Transform != null && m_Transform.GetType() == componentType)
                return m_Transform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectField = this;
            if (isTransform)
            {
                if (m_Transform != null)
                {
                    ((Transform)c).Replace(m_Transform);
                    components[0] = c;
                    m_Transform.destroyed = true;
                }
                else
                    components.Add(c);
                m_Transform = (Transform)c;
            }
            else
                components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        /// <summary>The first T on this object or its children, depth first, on active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            return m_Transform.GetComponentInChildren<T>();
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this active object that has one (0 or 1 parameter).</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!isLive)
                return;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
                if (mb)
                    Engine.Send(mb, methodName, value);
        }
    }
}
