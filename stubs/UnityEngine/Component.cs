// Plain stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (life cycle and coroutines).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject { get { return gameObjectField; } }

        public Transform transform { get { return gameObjectField.transform; } }

        public string tag { get { return gameObjectField.tag; } }

        public T GetComponent<T>()
        {
            return gameObjectField.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObjectField.GetComponents<T>();
        }

        /// <summary>The first T on this object or its children, depth first, on active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!gameObjectField.activeInHierarchy)
                return default(T);
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.children)
            {
                found = child.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>The first T on this object or its parents, on active objects only.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                    return;
                enabledField = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null)
                    mb.Refresh();
            }
        }
    }

    /// <summary>
    /// A script. The engine calls its messages by name: Awake when its object is first active, OnEnable and
    /// OnDisable as it is switched, Start before its first Update, FixedUpdate, Update, LateUpdate, OnDestroy.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnableCalled;
        internal bool started;

        /// <summary>Runs the routine to its first yield now, then each frame after Update until it ends.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObjectField.isLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        /// <summary>Brings the messages up to date with the object's state: Awake, then OnEnable or OnDisable.</summary>
        internal void Refresh()
        {
            if (destroyed || (object)gameObjectField == null)
                return;
            if (!awoken && gameObjectField.isLive)
            {
                awoken = true;
                Engine.Send(this, "Awake", null);
            }
            bool live = gameObjectField.isLive;
            if (live && enabledField && !onEnableCalled)
            {
                onEnableCalled = true;
                Engine.Send(this, "OnEnable", null);
            }
            else if ((!live || !enabledField) && onEnableCalled)
            {
                onEnableCalled = false;
                Engine.Send(this, "OnDisable", null);
            }
            if (!live)
                Engine.StopCoroutines(this);
        }

        /// <summary>Active, enabled and awake: Update and the other frame messages reach it.</summary>
        internal bool isRunning { get { return !destroyed && enabledField && awoken && gameObjectField.isLive; } }
    }
}
