/*
 * Wraps one JSON value as a tagged union: the constructor or implicit conversion chosen sets Type
 * and fills the one matching property, and a null string, object or array becomes Null instead.
 * Parse runs text through Json.Decode into plain objects, and FromPlain rebuilds those recursively
 * into values, objects and arrays. Write walks the tree back out into a single StringBuilder. It
 * hands strings to Json.WriteString and nested objects and arrays to their own Write, so a whole
 * tree is written in one pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace IXBERO.Cloud.Boomlagoon.JSON
{
    /// <summary>
    /// One JSON value: a string, number, object, array, boolean or null. ToString gives the value
    /// as compact JSON text.
    /// </summary>
    public class JSONValue
    {
        /// <summary>
        /// Sets only the tag and leaves every data property at its default; FromPlain uses it for
        /// Null.
        /// </summary>
        public JSONValue(JSONValueType type)
        {
            Type = type;
        }

        /// <summary>
        /// A null string gives Null rather than a String with no text, so Write never hands a null
        /// string to Json.WriteString.
        /// </summary>
        public JSONValue(string str)
        {
            if (str == null)
            {
                Type = JSONValueType.Null;
            }
            else
            {
                Type = JSONValueType.String;
                Str = str;
            }
        }

        public JSONValue(double number)
        {
            Type = JSONValueType.Number;
            Number = number;
        }

        /// <summary>
        /// A null object becomes Null, so Obj is non-null whenever Type is Object.
        /// </summary>
        public JSONValue(JSONObject obj)
        {
            if (obj == null)
            {
                Type = JSONValueType.Null;
            }
            else
            {
                Type = JSONValueType.Object;
                Obj = obj;
            }
        }

        /// <summary>
        /// A null array becomes Null, so Array is non-null whenever Type is Array.
        /// </summary>
        public JSONValue(JSONArray array)
        {
            if (array == null)
            {
                Type = JSONValueType.Null;
            }
            else
            {
                Type = JSONValueType.Array;
                Array = array;
            }
        }

        public JSONValue(bool boolean)
        {
            Type = JSONValueType.Boolean;
            Boolean = boolean;
        }

        public JSONValueType Type { get; private set; }
        public string Str { get; private set; }
        public double Number { get; private set; }
        public JSONObject Obj { get; private set; }
        public JSONArray Array { get; private set; }
        public bool Boolean { get; private set; }

        /// <summary>
        /// The conversions let callers pass raw strings, numbers, booleans, objects and arrays
        /// where a JSONValue is expected. They go through the constructors, so a null string,
        /// object or array converts to a Null value, not a null reference.
        /// </summary>
        public static implicit operator JSONValue(string str)
        {
            return new JSONValue(str);
        }

        public static implicit operator JSONValue(double number)
        {
            return new JSONValue(number);
        }

        public static implicit operator JSONValue(JSONObject obj)
        {
            return new JSONValue(obj);
        }

        public static implicit operator JSONValue(JSONArray array)
        {
            return new JSONValue(array);
        }

        public static implicit operator JSONValue(bool boolean)
        {
            return new JSONValue(boolean);
        }

        /// <summary>
        /// Parses JSON text of any kind of value; null when the text is not valid JSON.
        /// </summary>
        public static JSONValue Parse(string text)
        {
            bool success = false;
            // Decode clears success first and sets it only after the whole text was consumed, so
            // trailing text such as "1 x" also gives null here.
            object plain = Json.Decode(text, ref success);
            // Any kind of JSON is accepted at the top, including a bare number or string.
            return success ? FromPlain(plain) : null;
        }

        /// <summary>
        /// Builds a value from the plain objects Json.Decode gives: dictionaries, lists, doubles,
        /// strings, booleans and null.
        /// </summary>
        internal static JSONValue FromPlain(object plain)
        {
            if (plain == null)
            {
                return new JSONValue(JSONValueType.Null);
            }
            // The order matters: string and bool are tested before the containers, and anything
            // that matches no earlier test falls through to a number.
            if (plain is string)
            {
                return new JSONValue((string)plain);
            }
            if (plain is bool)
            {
                return new JSONValue((bool)plain);
            }
            IDictionary<string, object> dict = plain as IDictionary<string, object>;
            if (dict != null)
            {
                var obj = new JSONObject();
                // Each value is converted recursively, so nested objects and arrays come out as
                // nested JSONObject and JSONArray trees.
                foreach (KeyValuePair<string, object> pair in dict)
                {
                    obj.Add(pair.Key, FromPlain(pair.Value));
                }
                return new JSONValue(obj);
            }
            // Dictionaries are tested first, so only sequences reach this branch; Json.Decode
            // gives List<object> here.
            IList list = plain as IList;
            if (list != null)
            {
                var array = new JSONArray();
                foreach (object item in list)
                {
                    array.Add(FromPlain(item));
                }
                return new JSONValue(array);
            }
            return new JSONValue(Convert.ToDouble(plain, CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        internal void Write(StringBuilder builder)
        {
            switch (Type)
            {
                case JSONValueType.String:
                    Json.WriteString(builder, Str);
                    break;
                case JSONValueType.Number:
                    // "R" writes digits that parse back to the same double, and the invariant
                    // culture keeps '.' as the separator, e.g. 0.1 writes as "0.1" and never
                    // "0,1".
                    builder.Append(Number.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case JSONValueType.Object:
                    Obj.Write(builder);
                    break;
                case JSONValueType.Array:
                    Array.Write(builder);
                    break;
                case JSONValueType.Boolean:
                    builder.Append(Boolean ? "true" : "false");
                    break;
                // Covers Null and any tag without its own case.
                default:
                    builder.Append("null");
                    break;
            }
        }
    }
}
