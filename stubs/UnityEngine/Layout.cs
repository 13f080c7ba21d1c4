// Plain stand-in for the Unity engine's prefab assets: reads the .prefab text layouts under Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Builds a prefab asset from its layout: one line per GameObject, children indented two spaces more than
    /// their parent, <c>Name: Component, Component(Field=value, ...)</c>, <c>#</c> comment lines. Values are
    /// read by the type of the field they go to; references are resolved once the whole hierarchy exists.
    /// A broken layout throws a FormatException naming the file and line.
    /// </summary>
    internal class Layout
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        private struct Setting
        {
            public int Line;
            public object Target;
            public string Member;
            public string Value;
        }

        private readonly string _file;
        private readonly List<GameObject> _objects = new List<GameObject>();
        private readonly List<string> _names = new List<string>();
        private readonly List<Setting> _settings = new List<Setting>();
        private readonly HashSet<Component> _listed = new HashSet<Component>();
        private int _line;

        private Layout(string file)
        {
            _file = file;
        }

        /// <summary>Reads the layout; <paramref name="built"/> gets the root before references are resolved.</summary>
        internal static GameObject Load(string file, string name, Action<GameObject> built)
        {
            var layout = new Layout(Path.Combine("Resources", Path.GetRelativePath(Resources.Root, file)));
            bool loading = GameObject.LoadingAsset;
            GameObject.LoadingAsset = true;
            try
            {
                layout.Build(File.ReadAllLines(file), name);
                built(layout._objects[0]);
                layout.Resolve();
            }
            finally
            {
                GameObject.LoadingAsset = loading;
            }
            return layout._objects[0];
        }

        /// <summary>A broken layout: the message starts with the file and line.</summary>
        private class LayoutError : FormatException
        {
            public LayoutError(string message) : base(message) { }
        }

        private Exception Error(string message)
        {
            return new LayoutError(_file + ":" + _line + ": " + message);
        }

        private void Build(string[] lines, string rootName)
        {
            var parents = new List<GameObject>();
            for (int i = 0; i < lines.Length; i++)
            {
                _line = i + 1;
                string text = lines[i].TrimEnd();
                string body = text.TrimStart(' ');
                if (body.Length == 0 || body[0] == '#')
                    continue;
                int indent = text.Length - body.Length;
                if (body[0] == '\t')
                    throw Error("indent with spaces, not tabs");
                if (indent % 2 != 0 || indent / 2 > parents.Count)
                    throw Error("a child is indented two spaces more than its parent");
                if (indent == 0 && _objects.Count > 0)
                    throw Error("a prefab has one root object");

                int colon = body.IndexOf(':');
                string name = (colon < 0 ? body : body.Substring(0, colon)).Trim();
                if (name.Length == 0)
                    throw Error("the object has no name");
                var go = new GameObject(indent == 0 ? rootName : name);
                parents.RemoveRange(indent / 2, parents.Count - indent / 2);
                if (parents.Count > 0)
                    go.transform.SetParent(parents[parents.Count - 1].transform, false);
                parents.Add(go);
                _objects.Add(go);
                _names.Add(name);
                try
                {
                    if (colon >= 0)
                        foreach (string part in Split(body.Substring(colon + 1), ','))
                            AddComponent(go, part);
                }
                catch (Exception e) when (!(e is LayoutError))
                {
                    throw Error(e.Message);
                }
            }
            if (_objects.Count == 0)
                throw Error("the layout has no objects");
        }

        private void AddComponent(GameObject go, string part)
        {
            int paren = part.IndexOf('(');
            string typeName = (paren < 0 ? part : part.Substring(0, paren)).Trim();
            object target = go;
            if (typeName != "GameObject")
            {
                Type type = FindType(typeName, typeof(Component));
                if (type == null)
                    throw new FormatException("unknown component '" + typeName + "'");
                if (type.IsInstanceOfType(go.transform))
                    target = go.transform;
                else
                {
                    // A component another one required (RequireComponent) is already there: it is set, not doubled.
                    var existing = go.GetComponent(type);
                    target = existing != null && existing.GetType() == type && !_listed.Contains(existing) ? existing : go.AddComponent(type);
                }
                _listed.Add((Component)target);
                // Unity's serializer never leaves a serialized list or [Serializable] field null.
                FillNulls(target, 0);
            }
            if (paren < 0)
                return;
            if (!part.EndsWith(")"))
                throw new FormatException("missing ')' after " + typeName + "(");
            foreach (string arg in Split(part.Substring(paren + 1, part.Length - paren - 2), ','))
            {
                int eq = arg.IndexOf('=');
                if (eq < 1)
                    throw new FormatException("expected Field=value, not '" + arg + "'");
                _settings.Add(new Setting { Line = _line, Target = target, Member = arg.Substring(0, eq).Trim(), Value = arg.Substring(eq + 1).Trim() });
            }
        }

        private void Resolve()
        {
            foreach (var setting in _settings)
            {
                _line = setting.Line;
                try
                {
                    Set(setting.Target, setting.Member, setting.Value);
                }
                catch (Exception e) when (!(e is LayoutError))
                {
                    throw Error(setting.Member + ": " + e.Message);
                }
            }
        }

        private void Set(object target, string member, string value)
        {
            var go = target as GameObject;
            if (go != null)
            {
                if (member == "tag")
                    go.tag = Unquote(value);
                else if (member == "layer")
                {
                    int layer = LayerMask.NameToLayer(value);
                    if (layer < 0)
                        throw new FormatException("unknown layer '" + value + "'");
                    go.layer = layer;
                }
                else if (member == "active")
                    go.SetActive(bool.Parse(value));
                else
                    throw new FormatException("GameObject(...) sets tag, layer and active only");
                return;
            }

            FieldInfo field;
            PropertyInfo property;
            Type type = FindMember(target.GetType(), member, out field, out property);
            Type argument;
            if (IsEvent(type, out argument))
            {
                object evt = field != null ? field.GetValue(target) : property.GetValue(target);
                if (evt == null)
                {
                    evt = Activator.CreateInstance(type);
                    Assign(target, field, property, evt);
                }
                Wire((UnityEventBase)evt, argument, value);
            }
            else
                Assign(target, field, property, Convert(value, type));
        }

        /// <summary>A public field or property, or a [SerializeField] field, of the type or its base types.</summary>
        private static Type FindMember(Type type, string name, out FieldInfo field, out PropertyInfo property)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                field = t.GetField(name, Members);
                property = null;
                // Unlike Unity's serializer, this also lets a public field marked [NonSerialized]
                // be set.
                if (field != null && (field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                    return field.FieldType;
                field = null;
                property = t.GetProperty(name, Members);
                if (property != null && (property.GetGetMethod() != null || property.GetSetMethod() != null))
                    return property.PropertyType;
            }
            throw new FormatException(type.Name + " has no field or property '" + name + "'");
        }

        private static void Assign(object target, FieldInfo field, PropertyInfo property, object value)
        {
            if (field != null)
                field.SetValue(target, value);
            else if (property.GetSetMethod(true) != null)
                property.GetSetMethod(true).Invoke(target, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
            else
                throw new FormatException(property.Name + " is read-only");
        }

        /// <summary>Reads a value as the given type.</summary>
        private object Convert(string value, Type type)
        {
            if (type == typeof(string))
                return Unquote(value);
            int brace = value.IndexOf('{');
            if (brace >= 0 && value.EndsWith("}") && !value.StartsWith("@") && !value.StartsWith("\""))
            {
                // {Field=value, ...} makes the field's own type; Type{...} makes that type.
                Type made = brace == 0 ? type : FindType(value.Substring(0, brace).Trim(), type);
                if (made == null || !type.IsAssignableFrom(made) || typeof(Component).IsAssignableFrom(made) || made == typeof(GameObject))
                    throw new FormatException("'" + value.Substring(0, brace) + "' is not a " + type.Name);
                object instance = Activator.CreateInstance(made, true);
                foreach (string arg in Split(value.Substring(brace + 1, value.Length - brace - 2), ','))
                {
                    int eq = arg.IndexOf('=');
                    if (eq < 1)
                        throw new FormatException("expected Field=value, not '" + arg + "'");
                    Set(instance, arg.Substring(0, eq).Trim(), arg.Substring(eq + 1).Trim());
                }
                return instance;
            }
            if (typeof(Object).IsAssignableFrom(type))
                return Reference(value, type);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (!value.StartsWith("[") || !value.EndsWith("]"))
                    throw new FormatException("expected a list [a; b], not '" + value + "'");
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (string item in Split(value.Substring(1, value.Length - 2), ';'))
                    list.Add(Convert(item, element));
                if (!type.IsArray)
                    return list;
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (value.StartsWith("(") && value.EndsWith(")"))
            {
                float[] n = value.Substring(1, value.Length - 2).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                var constructor = type.GetConstructor(Enumerable.Repeat(typeof(float), n.Length).ToArray());
                if (constructor == null)
                    throw new FormatException(type.Name + " is not made of " + n.Length + " numbers");
                return constructor.Invoke(n.Cast<object>().ToArray());
            }
            throw new FormatException("cannot read '" + value + "' as " + type.Name);
        }

        /// <summary>@Path is an asset from Resources; a bare name is the object of that name in this prefab.</summary>
        private object Reference(string value, Type type)
        {
            if (value == "null")
                return null;
            Object found;
            if (value.StartsWith("@"))
            {
                string path = Unquote(value.Substring(1).Trim());
                found = Resources.Load(path);
                if (found == null)
                    throw new FormatException("no asset '" + path + "' in Resources");
            }
            else
            {
                string name = Unquote(value);
                int index = _names.IndexOf(name);
                if (index < 0)
                    index = _objects.FindIndex(o => o.name == name);
                if (index < 0)
                    throw new FormatException("no object named '" + name + "' in this prefab");
                found = _objects[index];
            }
            if (type.IsInstanceOfType(found))
                return found;
            var go = found as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                var component = type.IsInstanceOfType(go.transform) ? go.transform : go.GetComponent(type);
                if (component != null)
                    return component;
            }
            throw new FormatException("'" + value + "' has no " + type.Name);
        }

        private static bool IsEvent(Type type, out Type argument)
        {
            argument = null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t == typeof(UnityEvent))
                    return true;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(UnityEvent<>))
                {
                    argument = t.GetGenericArguments()[0];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Wires what the inspector wired: Component.Method (no argument, or the event's argument) or
        /// Component.Property (set to the event's argument) on the first component of that type in this prefab,
        /// root first; or Type.Method(text), a static method with one string argument.
        /// </summary>
        private void Wire(UnityEventBase evt, Type argument, string call)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic;
            int paren = call.IndexOf('(');
            string head = paren < 0 ? call : call.Substring(0, paren).Trim();
            int dot = head.LastIndexOf('.');
            Type type = dot > 0 ? FindType(head.Substring(0, dot), typeof(object)) : null;
            if (type == null)
                throw new FormatException("expected Component.Method, not '" + call + "'");
            string name = head.Substring(dot + 1);
            if (paren >= 0)
            {
                if (!call.EndsWith(")"))
                    throw new FormatException("missing ')' in '" + call + "'");
                if (type.GetMethod(name, flags | BindingFlags.Static, null, new[] { typeof(string) }, null) == null)
                    throw new FormatException(type.Name + " has no static method " + name + "(string)");
                evt.AddPersistentListener(type, name, Unquote(call.Substring(paren + 1, call.Length - paren - 2).Trim()));
                return;
            }
            Component target = _objects.Select(o => o.GetComponent(type)).FirstOrDefault(c => c != null);
            if (target == null)
                throw new FormatException("no " + type.Name + " in this prefab for " + call);
            PropertyInfo property = argument == null ? null : type.GetProperty(name, flags | BindingFlags.Instance);
            bool found = argument != null && (type.GetMethod(name, flags | BindingFlags.Instance, null, new[] { argument }, null) != null
                || (property != null && property.CanWrite));
            if (!found && type.GetMethod(name, flags | BindingFlags.Instance, null, Type.EmptyTypes, null) == null)
                throw new FormatException(type.Name + " has no method or property " + name + " for this event");
            evt.AddPersistentListener(target, name);
        }

        /// <summary>Splits at the separators outside quotes and brackets; the parts are trimmed.</summary>
        private static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"')
                    quoted = !quoted;
                else if (quoted)
                    continue;
                else if (c == '(' || c == '[' || c == '{')
                    depth++;
                else if (c == ')' || c == ']' || c == '}')
                    depth--;
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                if (depth < 0)
                    throw new FormatException("unbalanced brackets in '" + text.Trim() + "'");
            }
            if (quoted || depth != 0)
                throw new FormatException((quoted ? "unclosed quote in '" : "unbalanced brackets in '") + text.Trim() + "'");
            string last = text.Substring(start).Trim();
            if (last.Length > 0 || parts.Count > 0)
                parts.Add(last);
            if (parts.Any(p => p.Length == 0))
                throw new FormatException("empty entry in '" + text.Trim() + "'");
            return parts;
        }

        /// <summary>A "quoted" string loses its quotes.</summary>
        private static string Unquote(string value)
        {
            if (value.Length < 2 || value[0] != '"' || value[value.Length - 1] != '"')
                return value;
            return value.Substring(1, value.Length - 2);
        }

        /// <summary>A type of that kind by simple or full name, from every loaded assembly.</summary>
        private static Type FindType(string name, Type kind)
        {
            Type type;
            if (Types.TryGetValue(kind.FullName + " " + name, out type))
                return type;
            var found = Candidates().SelectMany(a => GetTypes(a)).Where(t => (t.FullName == name || t.Name == name) && kind.IsAssignableFrom(t)).Distinct().ToList();
            if (found.Count > 1 && found.Count(t => t.FullName == name) != 1)
                throw new FormatException("'" + name + "' names " + found.Count + " types; use the full name");
            type = found.FirstOrDefault(t => t.FullName == name) ?? found.FirstOrDefault();
            if (type != null)
                Types[kind.FullName + " " + name] = type;
            return type;
        }

        /// <summary>
        /// The loaded assemblies that can hold game types (UnityEngine and those built on it), after loading the
        /// ones they reference that are not loaded yet.
        /// </summary>
        private static IEnumerable<Assembly> Candidates()
        {
            string engine = typeof(Object).Assembly.GetName().Name;
            var done = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var assembly = queue.Dequeue();
                if (!done.Add(assembly.FullName))
                    continue;
                var references = assembly.GetReferencedAssemblies();
                if (assembly.GetName().Name != engine && !references.Any(r => r.Name == engine))
                    continue;
                yield return assembly;
                foreach (var reference in references)
                {
                    Assembly loaded = null;
                    try { loaded = Assembly.Load(reference); } catch (IOException) { }
                    if (loaded != null)
                        queue.Enqueue(loaded);
                }
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Fills null serialized lists, arrays and [Serializable] class fields with empty ones, as Unity does.</summary>
        private static void FillNulls(object target, int depth)
        {
            if (depth > 7)
                return;
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var field in t.GetFields(Members))
                {
                    Type type = field.FieldType;
                    // Unlike Unity's serializer, this also fills a public field marked
                    // [NonSerialized], which Unity leaves null. It also never walks a
                    // [Serializable] struct field, so a list inside one stays null where Unity
                    // gives an empty one.
                    if (field.IsStatic || field.IsInitOnly || field.GetValue(target) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                        continue;
                    object value = null;
                    if (type == typeof(string))
                        value = "";
                    else if (type.IsArray)
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                        value = Activator.CreateInstance(type);
                    else if (type.IsClass && type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(type);
                        FillNulls(value, depth + 1);
                    }
                    if (value != null)
                        field.SetValue(target, value);
                }
        }
    }
}
