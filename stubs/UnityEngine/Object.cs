// Plain stand-in for the Unity engine: the object model (Object, Instantiate, Destroy, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// The base of every engine object. A destroyed object compares equal to null and is false as a bool.
    /// </summary>
    public class Object
    {
        string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && (object)c.gameObject != null ? c.gameObject.name : m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && (object)c.gameObject != null)
                    c.gameObject.name = value;
                else
                    m_Name = value;
            }
        }

        public static implicit operator bool(Object exists)
        {
            return (object)exists != null && !exists.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !x, yNull = !y;
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && (object)o == null)
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Copies a GameObject with its hierarchy and components (a component: its whole GameObject); other objects are cloned.</summary>
        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, position, rotation);
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object t seconds (scaled time) from now, at the end of that frame.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj)
                Engine.QueueDestroy(obj, t);
        }

        /// <summary>Keeps the object's root GameObject when a scene is loaded.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null)
                go = c.gameObject;
            // For a child object this stub marks the root of its hierarchy, so the child's whole
            // tree is kept. Unity applies DontDestroyOnLoad only to root GameObjects or to
            // components on them, and gives a warning for any other object.
            if (go)
                go.transform.Root().gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return Find(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Find(typeof(T)).Cast<T>().ToArray();
        }

        /// <summary>GameObjects or components of the type on active scene objects (assets and inactive objects are left out).</summary>
        static IEnumerable<Object> Find(Type type)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go || !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                else
                    foreach (Component c in go.components.ToArray())
                        if (c && type.IsInstanceOfType(c))
                            yield return c;
            }
        }
    }

    /// <summary>
    /// Instantiate's deep copy. Fields are copied as Unity serializes them: for the engine's own types every
    /// instance field (except [NonSerialized] ones); for game types public and [SerializeField] fields of
    /// serializable types. References to objects inside the copied hierarchy are remapped to the copies.
    /// </summary>
    static class Cloner
    {
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
                source = sourceComponent.gameObject;
            if (source == null)
            {
                // Objects other than GameObjects and components get only a shallow MemberwiseClone
                // in this stub, so their reference fields, such as lists and arrays, stay shared
                // with the original. Unity instead copies such an object's serialized data into
                // new containers.
                Object copy = (Object)MemberwiseCloneMethod.Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyHierarchy(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                Component from = pair.Key as Component;
                if (from != null)
                    CopyFields(from, pair.Value, map);
            }
            Transform t = root.transform;
            t.localPosition = position ?? source.transform.position;
            t.localRotation = rotation ?? source.transform.rotation;
            Engine.Activate(root);
            return sourceComponent != null ? (Object)map[sourceComponent] : root;
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfField = source.activeSelf;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (!c)
                    continue;
                map[c] = copy.AddComponentRaw(c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        /// <summary>Copies the component's state field by field, from its own type up to the engine's core classes.</summary>
        static void CopyFields(Component from, object to, Dictionary<object, object> map)
        {
            Behaviour b = from as Behaviour;
            if (b != null)
                ((Behaviour)to).enabledField = b.enabledField;
            Transform t = from as Transform;
            if (t != null)
                ((Transform)to).CopyLocal(t);
            CopyObjectFields(from, to, map);
        }

        static void CopyObjectFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, f.DeclaringType.Assembly != EngineAssembly));
        }

        /// <summary>The fields that Instantiate copies, per type (one cache per type).</summary>
        static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] result;
            if (Fields.TryGetValue(type, out result))
                return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (type.IsValueType)
                    {
                        if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum)
                            list.Add(f);
                    }
                    else if (t.Assembly == EngineAssembly
                        || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerializable(f.FieldType)))
                        list.Add(f);
                }
            }
            result = list.ToArray();
            Fields[type] = result;
            return result;
        }

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t))
                return false;
            if (t.Assembly == EngineAssembly)
                return true;
            string asm = t.Assembly.GetName().Name;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !asm.StartsWith("System");
        }

        /// <summary>A delegate on an object of the copy (or on the engine's own closure over one) calls the copy.</summary>
        static Delegate RebindDelegate(Delegate d, Dictionary<object, object> map)
        {
            object target = d.Target;
            if (target == null || (!(target is Object) && target.GetType().Assembly != EngineAssembly))
                return d;
            object copy = CloneValue(target, map, false);
            return ReferenceEquals(copy, target) ? d : Delegate.CreateDelegate(d.GetType(), copy, d.Method);
        }

        static object CloneValue(object value, Dictionary<object, object> map, bool serialized)
        {
            if (value == null)
                return null;
            object mapped;
            Object o = value as Object;
            if ((object)o != null)
            {
                if (map.TryGetValue(o, out mapped))
                    return mapped;
                if (!(o is StateMachineBehaviour))
                    return o;
                // Each Animator owns its state machine behaviours: a copy gets new ones, with their serialized fields.
                object behaviour = map[o] = Activator.CreateInstance(o.GetType(), true);
                CopyObjectFields(o, behaviour, map);
                return behaviour;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string)
                return value;
            Delegate d = value as Delegate;
            if (d != null)
                return Delegate.Combine(d.GetInvocationList().Select(i => RebindDelegate(i, map)).ToArray());
            if (type.IsValueType)
            {
                // The boxed value is already a copy; its reference fields are copied in turn.
                CopyObjectFields(value, value, map);
                return value;
            }
            if (map.TryGetValue(value, out mapped))
                return mapped;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                map[value] = copy;
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map, serialized), i);
                return copy;
            }
            if (type.IsGenericType && (value is IList || value is IDictionary))
            {
                object copy = Activator.CreateInstance(type);
                map[value] = copy;
                IList list = value as IList;
                if (list != null)
                    foreach (object item in list)
                        ((IList)copy).Add(CloneValue(item, map, serialized));
                else
                    foreach (DictionaryEntry e in (IDictionary)value)
                        ((IDictionary)copy).Add(CloneValue(e.Key, map, serialized), CloneValue(e.Value, map, serialized));
                return copy;
            }
            // A new instance keeps what its constructor gives the fields that are not copied ([NonSerialized] ones).
            if (type.Assembly == EngineAssembly || (serialized && IsSerializableElement(type)))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyObjectFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
