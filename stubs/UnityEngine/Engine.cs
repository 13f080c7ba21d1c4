// Plain stand-in for the Unity engine: the frame loop and the scene builders (stand-in API for the host and the tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The stand-in's frame loop and scene-builder registry.</summary>
    public static class Engine
    {
        /// <summary>Every scene GameObject (not the prefab assets), in creation order.</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string pendingScene;
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static double s_FixedTime;
        static bool s_QuitSent;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers the builder that creates a scene's root objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        internal static bool HasScene(string name)
        {
            return name != null && s_Scenes.ContainsKey(name);
        }

        /// <summary>Now: destroys the current scene's objects (not those kept by DontDestroyOnLoad) and runs the scene's builder.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (name == null || !s_Scenes.TryGetValue(name, out build))
                throw new ArgumentException("No scene registered as '" + name + "'");
            foreach (GameObject go in objects.ToArray())
                if (go && go.transform.parent == null && !go.dontDestroyOnLoad)
                    DestroyGameObject(go);
            build();
        }

        /// <summary>
        /// One frame: clock, fixed steps (FixedUpdate, physics), Start, Update, coroutines, animators, LateUpdate, due
        /// destroys, a pending scene load, then this frame's keys are cleared.
        /// </summary>
        public static void Step(float dt = 1f / 60f)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTimeAsDouble += dt;
            Time.timeAsDouble += Time.deltaTime;
            Input.BeginFrame();

            float frameDelta = Time.deltaTime;
            // Unlike Unity, which limits a frame's time with Time.maximumDeltaTime, this loop has
            // no cap and runs as many fixed steps as the clock has passed, with 1e-6 of slack. For
            // example, a dt of 0.1 at timeScale 1 with fixedDeltaTime 0.02 runs five FixedUpdate
            // and physics steps in one frame.
            while (s_FixedTime + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-6)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            RunStarts();
            Broadcast("Update");
            RunCoroutines();
            foreach (Animator animator in Behaviours<Animator>())
                if (animator.enabled && animator.gameObject.isLive)
                    animator.Advance(Time.deltaTime);
            Broadcast("LateUpdate");
            RunDestroyQueue();

            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
            // Quit only sets a flag here. OnApplicationQuit goes out once, at the end of the
            // frame, and later Step calls still run frames, while a Unity player shuts down.
            if (QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (MonoBehaviour mb in Behaviours<MonoBehaviour>())
                    if (mb.gameObject.isLive)
                        Send(mb, "OnApplicationQuit", null);
            }
            Input.EndFrame();
            Time.frameCount++;
        }

        /// <summary>For tests: destroys every object (DontDestroyOnLoad too), sets the clock back to 0, clears input and the quit flag.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 10 && objects.Count > 0; pass++)
                foreach (GameObject go in objects.ToArray())
                    if (go && go.transform.parent == null)
                        DestroyGameObject(go);
            objects.Clear();
            coroutines.Clear();
            s_DestroyQueue.Clear();
            pendingScene = null;
            QuitRequested = false;
            s_QuitSent = false;
            s_FixedTime = 0;
            Time.timeAsDouble = 0;
            Time.unscaledTimeAsDouble = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.frameCount = 0;
            Input.Reset();
        }

        /// <summary>Brings Awake/OnEnable/OnDisable up to date on the object and its children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    mb.Refresh();
            }
            foreach (Transform child in go.transform.children.ToArray())
                Activate(child.gameObject);
        }

        /// <summary>The behaviours of that type on the live scene objects, as they are now.</summary>
        static List<T> Behaviours<T>() where T : Behaviour
        {
            var list = new List<T>();
            foreach (GameObject go in objects.ToArray())
                if (go.isLive)
                    list.AddRange(go.components.OfType<T>());
            return list;
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours<MonoBehaviour>())
            {
                if (!mb.started && mb.isRunning)
                {
                    mb.started = true;
                    Send(mb, "Start", null);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours<MonoBehaviour>())
                if (mb.started && mb.isRunning)
                    Send(mb, message, null);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && (!c.owner || !c.owner.gameObject.isLive))
                    c.done = true;
                if (!c.done && c.ready)
                    c.Advance();
                if (c.done)
                    coroutines.Remove(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
            }
        }

        /// <summary>
        /// Calls the message on the behaviour: its most derived method of that name (private and inherited
        /// ones too) with no parameter or one that takes the value. A returned IEnumerator runs as a coroutine.
        /// </summary>
        internal static void Send(MonoBehaviour mb, string message, object value)
        {
            MethodInfo method = FindMessage(mb.GetType(), message);
            if (method == null)
                return;
            object[] args = null;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 1)
            {
                Type type = parameters[0].ParameterType;
                if (value == null ? type.IsValueType : !type.IsInstanceOfType(value))
                    return;
                args = new[] { value };
            }
            try
            {
                // Any message that returns an IEnumerator becomes a coroutine here, Update and
                // LateUpdate included. Unity does not accept Update as a coroutine.
                IEnumerator routine = method.Invoke(mb, args) as IEnumerator;
                if (routine != null && mb.gameObject.isLive)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> methods;
            if (!s_Messages.TryGetValue(type, out methods))
                s_Messages[type] = methods = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (methods.TryGetValue(message, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
            methods[message] = found;
            return found;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        static void RunDestroyQueue()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = s_DestroyQueue.Where(e => e.Value <= Time.timeAsDouble + 1e-5).ToList();
                if (due.Count == 0)
                    return;
                s_DestroyQueue.RemoveAll(due.Contains);
                foreach (var e in due)
                    DestroyNow(e.Key);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
                DestroyGameObject(go);
            else if (c is Transform)
                Debug.LogError("Destroying the transform component is not allowed.");
            else if (c != null)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        /// <summary>OnDisable (if enabled) and OnDestroy (if it was ever awake), then the component is gone.</summary>
        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Send(mb, "OnDisable", null);
                }
                if (mb.awoken)
                    Send(mb, "OnDestroy", null);
                StopCoroutines(mb);
            }
            c.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Component c in go.components.ToArray())
                if (!(c is Transform))
                    DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray())
                DestroyGameObject(child.gameObject);
            go.transform.SetParentRaw(null);
            go.transform.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }
    }
}
