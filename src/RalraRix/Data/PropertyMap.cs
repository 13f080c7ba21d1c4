using System;
using System.Collections.Generic;
using System.Globalization;

namespace RalraRix.Data
{
    /// <summary>
    /// Named values. The indexer adds a missing key with a null value so it can be assigned;
    /// GetProperty never adds one.
    /// </summary>
    public class PropertyMap
    {
        private Dictionary<string, Property> _properties = new Dictionary<string, Property>();

        public Property this[string key]
        {
            get
            {
                Property property;
                if (!_properties.TryGetValue(key, out property))
                {
                    property = new Property();
                    _properties.Add(key, property);
                }
                return property;
            }
        }

        public bool ContainsKey(string key)
        {
            return _properties.ContainsKey(key);
        }

        /// <summary>
        /// Converts between number types and parses text, dates in round-trip ("o") form. A missing
        /// key, a null value or one that does not convert gives default(T).
        /// </summary>
        public T GetProperty<T>(string key)
        {
            Property property;
            if (!_properties.TryGetValue(key, out property) || property.Value == null)
                return default(T);

            object value = property.Value;
            if (value is T)
                return (T)value;
            try
            {
                if (typeof(T) == typeof(DateTime))
                    return (T)(object)DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static explicit operator PropertyMap(MiniJSON.JSON json)
        {
            if (json == null)
                return null;
            PropertyMap map = new PropertyMap();
            foreach (KeyValuePair<string, object> field in json.fields)
                map[field.Key].Value = field.Value;
            return map;
        }

        public static explicit operator MiniJSON.JSON(PropertyMap map)
        {
            if (map == null)
                return null;
            MiniJSON.JSON json = new MiniJSON.JSON();
            foreach (KeyValuePair<string, Property> property in map._properties)
                json[property.Key] = property.Value.Value;
            return json;
        }
    }
}
