// Stand-in for the XUPorterJSON MiniJSON plugin (jsonEncode/jsonDecode); the JSON work is handed on to System.Text.Json.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace XUPorterJSON
{
    /// <summary>
    /// Converts between JSON text and Hashtable (objects), ArrayList (arrays), string, double, bool
    /// and null.
    /// </summary>
    public class MiniJSON
    {
        public static string jsonEncode(object json)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer, json);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static object jsonDecode(string json)
        {
            // Here a null string throws ArgumentNullException and malformed text throws
            // JsonException; the plugin's jsonDecode returns null for a null string instead of
            // throwing.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return FromElement(doc.RootElement);
            }
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string)
            {
                writer.WriteStringValue((string)value);
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else if ((value.GetType().IsPrimitive && !(value is char)) || value is decimal)
            {
                writer.WriteNumberValue(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteStringValue(value.ToString());
            }
        }

        static object FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty p in element.EnumerateObject())
                    {
                        table[p.Name] = FromElement(p.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement e in element.EnumerateArray())
                    {
                        list.Add(FromElement(e));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
