using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace IXBERO.Cloud.Boomlagoon.JSON
{
    /// <summary>
    /// A JSON object: named values, written back in the order they were added.
    /// </summary>
    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, JSONValue> _values = new Dictionary<string, JSONValue>();

        public JSONValue this[string key]
        {
            get { return GetValue(key); }
            set { Add(key, value); }
        }

        /// <summary>
        /// Adding a key again replaces its value.
        /// </summary>
        public void Add(string key, JSONValue value)
        {
            if (!_values.ContainsKey(key))
            {
                _keys.Add(key);
            }
            _values[key] = value ?? new JSONValue(JSONValueType.Null);
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        /// <summary>
        /// The value under the key, or null when there is none.
        /// </summary>
        public JSONValue GetValue(string key)
        {
            JSONValue value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The string under the key, or null when the key is missing or holds no string.
        /// </summary>
        public string GetString(string key)
        {
            JSONValue value = GetValue(key);
            return value != null && value.Type == JSONValueType.String ? value.Str : null;
        }

        /// <summary>
        /// Null when the text is not a JSON object.
        /// </summary>
        public static JSONObject Parse(string text)
        {
            JSONValue value = JSONValue.Parse(text);
            return value != null && value.Type == JSONValueType.Object ? value.Obj : null;
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            foreach (string key in _keys)
            {
                yield return new KeyValuePair<string, JSONValue>(key, _values[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        internal void Write(StringBuilder builder)
        {
            builder.Append('{');
            for (int i = 0; i < _keys.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                Json.WriteString(builder, _keys[i]);
                builder.Append(':');
                _values[_keys[i]].Write(builder);
            }
            builder.Append('}');
        }
    }
}
