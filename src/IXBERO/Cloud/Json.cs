/*
 * Converts between JSON text and plain objects with a hand-written encoder and a recursive-descent
 * parser. Encode dispatches on the runtime type in WriteValue, recursing into dictionaries and
 * sequences, and returns false as soon as any part cannot be written; the partly filled builder is
 * then dropped. Decode threads one index through ParseValue and its helpers. Each helper starts at
 * the current character, advances past what it consumed and returns false on malformed input, and
 * Decode then requires that only whitespace remains. WriteString is shared with JSONValue, so both
 * writers escape strings the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace IXBERO.Cloud
{
    /// <summary>
    /// Converts between JSON text and plain objects: Dictionary&lt;string, object&gt; for objects,
    /// List&lt;object&gt; for arrays, double for numbers, string, bool and null.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// The JSON text of the value, or null when it holds something JSON cannot carry (a
        /// dictionary with keys other than strings, or an object of another kind).
        /// </summary>
        public static string Encode(object value)
        {
            var builder = new StringBuilder();
            // One unwritable part anywhere voids the whole result, e.g. a list holding double.NaN
            // encodes to null.
            return WriteValue(builder, value) ? builder.ToString() : null;
        }

        /// <summary>
        /// The value the text holds; success is false (and the result null) when the text is not
        /// valid JSON.
        /// </summary>
        public static object Decode(string json, ref bool success)
        {
            // Cleared first, so every early return below reports failure.
            success = false;
            if (json == null)
            {
                return null;
            }

            int index = 0;
            object value;
            if (!ParseValue(json, ref index, out value))
            {
                return null;
            }
            // Trailing whitespace is allowed, but any other text after the value fails, e.g. "1 2"
            // or "{}x".
            SkipWhitespace(json, ref index);
            if (index != json.Length)
            {
                return null;
            }
            success = true;
            return value;
        }

        internal static void WriteString(StringBuilder builder, string value)
        {
            builder.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    // Quote, backslash and the five named control characters get their short
                    // escapes; '/' is written as is.
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        private static bool WriteValue(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
                return true;
            }
            if (value is string)
            {
                WriteString(builder, (string)value);
                return true;
            }
            if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
                return true;
            }
            // Integer types and decimal are written with the invariant culture, e.g. 1.50m becomes
            // "1.50". Numeric types not listed here, such as sbyte or ushort, fall through to the
            // final false.
            if (value is int || value is long || value is short || value is byte || value is uint || value is ulong || value is decimal)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                return true;
            }
            if (value is double || value is float)
            {
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // NaN and the infinities have no JSON form, so they fail the whole encode rather
                // than being written.
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    return false;
                }
                // A float is widened to double first, so 0.1f writes as 0.10000000149011612; "R"
                // keeps every digit needed to read the double back.
                builder.Append(number.ToString("R", CultureInfo.InvariantCulture));
                return true;
            }
            // Dictionaries are tested before IEnumerable because they are enumerable too and would
            // otherwise become arrays of entries. Dictionary<string, object> lands here, and
            // entries are written in enumeration order; any key that is not a string fails the
            // encode.
            if (value is IDictionary)
            {
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!(entry.Key is string))
                    {
                        return false;
                    }
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteString(builder, (string)entry.Key);
                    builder.Append(':');
                    if (!WriteValue(builder, entry.Value))
                    {
                        return false;
                    }
                }
                builder.Append('}');
                return true;
            }
            // Reached only by generic string-keyed dictionaries that do not also implement the
            // non-generic IDictionary.
            if (value is IDictionary<string, object>)
            {
                builder.Append('{');
                bool first = true;
                foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteString(builder, pair.Key);
                    builder.Append(':');
                    if (!WriteValue(builder, pair.Value))
                    {
                        return false;
                    }
                }
                builder.Append('}');
                return true;
            }
            // Strings were handled earlier, so they are never split into characters here; lists,
            // arrays and other sequences become JSON arrays.
            if (value is IEnumerable)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    if (!WriteValue(builder, item))
                    {
                        return false;
                    }
                }
                builder.Append(']');
                return true;
            }
            // Anything else fails, e.g. a char, a DateTime or an arbitrary class.
            return false;
        }

        private static void SkipWhitespace(string json, ref int index)
        {
            // Skips every character char.IsWhiteSpace accepts, which includes Unicode spaces
            // besides space, tab, CR and LF.
            while (index < json.Length && char.IsWhiteSpace(json[index]))
            {
                index++;
            }
        }

        private static bool ParseValue(string json, ref int index, out object value)
        {
            value = null;
            // Whitespace is skipped here, so callers can pass the index right after a comma or
            // colon.
            SkipWhitespace(json, ref index);
            if (index >= json.Length)
            {
                return false;
            }

            char c = json[index];
            if (c == '{')
            {
                return ParseObject(json, ref index, out value);
            }
            if (c == '[')
            {
                return ParseArray(json, ref index, out value);
            }
            if (c == '"')
            {
                string str;
                bool ok = ParseString(json, ref index, out str);
                value = str;
                return ok;
            }
            // The literals are tried before numbers; text that starts no known value ends in
            // ParseNumber, which then fails.
            if (Matches(json, ref index, "true"))
            {
                value = true;
                return true;
            }
            if (Matches(json, ref index, "false"))
            {
                value = false;
                return true;
            }
            // The null literal leaves value as the null set above.
            if (Matches(json, ref index, "null"))
            {
                return true;
            }
            return ParseNumber(json, ref index, out value);
        }

        private static bool Matches(string json, ref int index, string word)
        {
            // At most word.Length characters are compared, and a shorter remainder never matches,
            // e.g. "tru". A match only checks the prefix, so "trueish" consumes "true" and leaves
            // "ish" for the caller to reject.
            if (string.CompareOrdinal(json, index, word, 0, word.Length) == 0)
            {
                index += word.Length;
                return true;
            }
            return false;
        }

        private static bool ParseObject(string json, ref int index, out object value)
        {
            var dict = new Dictionary<string, object>();
            value = null;
            // Steps past the '{' that ParseValue already saw.
            index++;
            SkipWhitespace(json, ref index);
            // The empty object is handled apart because the loop demands a key first. So "{}"
            // parses, while "{,}" and a trailing comma as in {"a":1,} fail, since a quote must
            // follow each comma.
            if (index < json.Length && json[index] == '}')
            {
                index++;
                value = dict;
                return true;
            }
            while (true)
            {
                SkipWhitespace(json, ref index);
                string key;
                if (index >= json.Length || json[index] != '"' || !ParseString(json, ref index, out key))
                {
                    return false;
                }
                SkipWhitespace(json, ref index);
                if (index >= json.Length || json[index] != ':')
                {
                    return false;
                }
                index++;
                object item;
                if (!ParseValue(json, ref index, out item))
                {
                    return false;
                }
                // A repeated key keeps the last value, e.g. {"a":1,"a":2} gives a = 2.
                dict[key] = item;
                SkipWhitespace(json, ref index);
                if (index >= json.Length)
                {
                    return false;
                }
                if (json[index] == ',')
                {
                    index++;
                    continue;
                }
                if (json[index] == '}')
                {
                    index++;
                    value = dict;
                    return true;
                }
                // Any other character after a member fails, e.g. a missing comma as in {"a":1
                // "b":2}.
                return false;
            }
        }

        private static bool ParseArray(string json, ref int index, out object value)
        {
            var list = new List<object>();
            value = null;
            // Steps past the '['; after a comma ParseValue must find a value, so "[1,]" fails when
            // ParseNumber sees ']'.
            index++;
            SkipWhitespace(json, ref index);
            if (index < json.Length && json[index] == ']')
            {
                index++;
                value = list;
                return true;
            }
            while (true)
            {
                object item;
                if (!ParseValue(json, ref index, out item))
                {
                    return false;
                }
                list.Add(item);
                SkipWhitespace(json, ref index);
                if (index >= json.Length)
                {
                    return false;
                }
                if (json[index] == ',')
                {
                    index++;
                    continue;
                }
                if (json[index] == ']')
                {
                    index++;
                    value = list;
                    return true;
                }
                return false;
            }
        }

        private static bool ParseString(string json, ref int index, out string value)
        {
            var builder = new StringBuilder();
            value = null;
            // Steps past the opening quote; on success the index ends just after the closing
            // quote.
            index++;
            while (index < json.Length)
            {
                char c = json[index++];
                if (c == '"')
                {
                    value = builder.ToString();
                    return true;
                }
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                if (index >= json.Length)
                {
                    return false;
                }
                char escaped = json[index++];
                switch (escaped)
                {
                    case '"': builder.Append('"'); break;
                    case '\\': builder.Append('\\'); break;
                    case '/': builder.Append('/'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        int code;
                        if (index + 4 > json.Length || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            return false;
                        }
                        builder.Append((char)code);
                        index += 4;
                        break;
                    // Unknown escapes such as \x fail the parse.
                    default:
                        return false;
                }
            }
            // Reaching the end without a closing quote fails.
            return false;
        }

        private static bool ParseNumber(string json, ref int index, out object value)
        {
            value = null;
            int start = index;
            // Takes the longest run of number characters and lets double.TryParse judge it, e.g.
            // "-1.5e3," stops at the comma and gives -1500, while a run like "1-2" fails.
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
            {
                index++;
            }
            double number;
            if (index == start || !double.TryParse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return false;
            }
            value = number;
            return true;
        }
    }
}
