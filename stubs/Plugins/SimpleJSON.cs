// Stand-in for the SimpleJSON plugin (the old flavour that writes every value as a quoted string); parsing and writing are handed on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Entry point for parsing JSON text into nodes.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    /// <summary>
    /// A JSON object, array or value; values are held as strings. A missing member reads as a node
    /// whose string value is null, and assigning to it adds the member to its object.
    /// </summary>
    public abstract class JSONNode
    {
        internal virtual string Value { get { return null; } set { } }

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONMissing(this, aKey); }
            set { }
        }

        public virtual int Count { get { return 0; } }

        public int AsInt
        {
            get
            {
                int v;
                int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
                return v;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        internal abstract void Write(Utf8JsonWriter writer);

        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON))
            {
                return FromElement(doc.RootElement);
            }
        }

        static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in element.EnumerateObject())
                    {
                        obj[p.Name] = FromElement(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement e in element.EnumerateArray())
                    {
                        arr.Items.Add(FromElement(e));
                    }
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                case JsonValueKind.Null:
                    return new JSONData(null);
                default:
                    return new JSONData(element.GetRawText());
            }
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }
    }

    /// <summary>
    /// An object; members keep the order in which they were first set.
    /// </summary>
    sealed class JSONClass : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> members = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                return members.TryGetValue(aKey, out node) ? node : new JSONMissing(this, aKey);
            }
            set { members[aKey] = value; }
        }

        public override int Count { get { return members.Count; } }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> member in members)
            {
                writer.WritePropertyName(member.Key);
                member.Value.Write(writer);
            }
            writer.WriteEndObject();
        }
    }

    sealed class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> Items = new List<JSONNode>();

        public override int Count { get { return Items.Count; } }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode item in Items)
            {
                item.Write(writer);
            }
            writer.WriteEndArray();
        }
    }

    /// <summary>
    /// A value, written as a quoted string whatever it was parsed from; null is written as null.
    /// </summary>
    sealed class JSONData : JSONNode
    {
        string value;

        public JSONData(string value)
        {
            this.value = value;
        }

        internal override string Value { get { return value; } set { this.value = value; } }

        internal override void Write(Utf8JsonWriter writer)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else
            {
                writer.WriteStringValue(value);
            }
        }
    }

    /// <summary>
    /// A member that is not there; setting its value adds it to the parent.
    /// </summary>
    sealed class JSONMissing : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;

        public JSONMissing(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        internal override string Value
        {
            get { return null; }
            set { parent[key] = new JSONData(value); }
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteNullValue();
        }
    }
}
