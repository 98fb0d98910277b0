/*
 * Holds JSON values in order and writes them as a JSON array. Write puts a comma between elements
 * and asks each value to write itself into the same builder, and ToString wraps Write. Three
 * values give "[a,b,c]", and none gives "[]".
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace IXBERO.Cloud.Boomlagoon.JSON
{
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> _values = new List<JSONValue>();

        public JSONValue this[int index]
        {
            // An index outside 0 to Length-1 throws, as List does.
            get { return _values[index]; }
        }

        public int Length
        {
            get { return _values.Count; }
        }

        public void Add(JSONValue value)
        {
            // A null is stored as a Null-typed JSONValue, so Write never meets a null element.
            _values.Add(value ?? new JSONValue(JSONValueType.Null));
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return _values.GetEnumerator();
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
            builder.Append('[');
            for (int i = 0; i < _values.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                _values[i].Write(builder);
            }
            builder.Append(']');
        }
    }
}
