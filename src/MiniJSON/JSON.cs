/*
 * Converts between JSON text and a tree of plain .NET values held in fields. Setting serialized
 * parses the text with JsonDocument and walks it through Read, which builds nested JSON objects,
 * lists and scalars. Reading serialized walks the same tree back through Write into a
 * Utf8JsonWriter. Read and Write call themselves for each member or item, so nesting has no fixed
 * depth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>
    /// A JSON object. Its members are kept in fields as string, bool, long, double, null,
    /// List of object or a nested JSON; a DateTime is written as round-trip ("o") text.
    /// </summary>
    public class JSON : JSONObject
    {
        /// <summary>
        /// Keys are compared case-sensitively, and assignment order is the order the members are
        /// written out.
        /// </summary>
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        /// <summary>
        /// A missing key reads as null; setting adds or replaces the member.
        /// </summary>
        public object this[string key]
        {
            get
            {
                object value;
                // A missing key leaves value at null, so a missing member and one stored as null
                // read the same.
                fields.TryGetValue(key, out value);
                return value;
            }
            set { fields[key] = value; }
        }

        /// <summary>
        /// Gets the object as JSON text. Setting parses the text; text that is not a JSON object
        /// leaves no fields instead of throwing.
        /// </summary>
        public string serialized
        {
            get
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                    {
                        // The inner using disposes the writer and flushes its buffered output, so
                        // it must end before ToArray; read earlier, the stream could still be
                        // empty.
                        Write(writer, this);
                    }
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            set
            {
                // Cleared first, so text that fails to parse or whose root is an array or scalar
                // leaves an empty object.
                fields = new Dictionary<string, object>();
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(value))
                    {
                        if (doc.RootElement.ValueKind == JsonValueKind.Object)
                            fields = ((JSON)Read(doc.RootElement)).fields;
                    }
                }
                catch (JsonException)
                {
                }
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSON js = new JSON();
                    // JsonDocument keeps repeated keys, and assigning by name lets the last one
                    // win: {"a":1,"a":2} reads as a = 2.
                    foreach (JsonProperty member in element.EnumerateObject())
                        js.fields[member.Name] = Read(member.Value);
                    return js;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                        list.Add(Read(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    // Whole numbers that fit in a long stay exact, so 3 reads as long 3, while
                    // 2.5, or a number too large for a long, falls back to double.
                    if (element.TryGetInt64(out whole))
                        return whole;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    // JSON null lands here and is stored as a null member.
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            // The order of the tests matters: string, bool and DateTime are also IConvertible, so
            // they must be handled before the Convert.ToInt64 branch, which would turn them into
            // numbers or throw. float and double are also tested first, so they are not cut to a
            // whole number. An int 7 reaches Convert.ToInt64 and is written as 7. Any other value
            // is written as its ToString text.
            if (value == null)
                writer.WriteNullValue();
            else if (value is string)
                writer.WriteStringValue((string)value);
            else if (value is bool)
                writer.WriteBooleanValue((bool)value);
            else if (value is JSON)
            {
                writer.WriteStartObject();
                foreach (KeyValuePair<string, object> member in ((JSON)value).fields)
                {
                    writer.WritePropertyName(member.Key);
                    Write(writer, member.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IList)
            {
                writer.WriteStartArray();
                foreach (object item in (IList)value)
                    Write(writer, item);
                writer.WriteEndArray();
            }
            else if (value is DateTime)
                writer.WriteStringValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            else if (value is float)
                writer.WriteNumberValue((float)value);
            else if (value is double)
                writer.WriteNumberValue((double)value);
            else if (value is IConvertible)
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else
                writer.WriteStringValue(value.ToString());
        }
    }
}
