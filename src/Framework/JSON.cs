/*
 * Converts between JSON text and a loose object tree. Reading parses with JsonDocument, then
 * FromElement copies each element recursively into JsonObject, JsonArray, string, long, double,
 * bool or null. Writing sends each value through Write, which checks its runtime type in a fixed
 * order and recurses, using WritePair for keyed members and WriteString to escape every string and
 * key. Any object can be written, but only the kinds FromElement produces come back when read.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Framework
{
    /// <summary>
    /// Reads JSON text into JsonObject, JsonArray, string, long, double, bool and null, and writes
    /// any object back as JSON text.
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// Malformed text makes JsonDocument.Parse throw a JsonException. A bare top-level value
        /// such as 5 comes back as a long.
        /// </summary>
        public static object DeserializeObject(string json)
        {
            // FromElement copies everything into new objects before the document is disposed,
            // because JsonElement values cannot be used once their document is gone.
            using (var doc = JsonDocument.Parse(json))
            {
                return FromElement(doc.RootElement);
            }
        }

        /// <summary>
        /// Gives the default of T when the text holds something else, e.g. an array for JsonObject.
        /// </summary>
        public static T DeserializeObject<T>(string json)
        {
            var o = DeserializeObject(json);
            // Example: "[1]" read as JsonObject gives null, and "3" read as int gives 0, because
            // the parsed value is a boxed long, not an int.
            return o is T ? (T)o : default(T);
        }

        public static string SerializeObject(object o)
        {
            var sb = new StringBuilder();
            Write(sb, o);
            return sb.ToString();
        }

        private static object FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    {
                        var jo = new JsonObject();
                        foreach (var p in e.EnumerateObject())
                        {
                            // A repeated key keeps the last value.
                            jo[p.Name] = FromElement(p.Value);
                        }
                        return jo;
                    }
                case JsonValueKind.Array:
                    {
                        var ja = new JsonArray();
                        foreach (var i in e.EnumerateArray())
                        {
                            ja.Add(FromElement(i));
                        }
                        return ja;
                    }
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    {
                        // Whole numbers come back as long; a fraction or exponent gives double.
                        long l;
                        // A whole number too large for long, such as 9223372036854775808, also
                        // falls through to a double.
                        if (e.TryGetInt64(out l))
                        {
                            return l;
                        }
                        return e.GetDouble();
                    }
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                // A JSON null, like any other kind without a case above, becomes a C# null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// The order of these tests matters. A string is enumerable and a dictionary is enumerable,
        /// so both must be tested before IEnumerable, or they would be written as arrays.
        /// </summary>
        private static void Write(StringBuilder sb, object o)
        {
            if (o == null)
            {
                sb.Append("null");
            }
            else if (o is string || o is char)
            {
                // A char is written as a one-character string.
                WriteString(sb, o.ToString());
            }
            else if (o is bool)
            {
                sb.Append((bool)o ? "true" : "false");
            }
            else if (o is Enum)
            {
                // An enum is written as its underlying number, for example AdsType.Video as 2.
                Write(sb, Convert.ChangeType(o, Enum.GetUnderlyingType(o.GetType())));
            }
            else if (o is float || o is double)
            {
                // "R" keeps enough digits to read the same value back.
                sb.Append(((IFormattable)o).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (o.GetType().IsPrimitive || o is decimal)
            {
                // The invariant culture keeps the number format independent of the machine's
                // locale.
                sb.Append(((IFormattable)o).ToString(null, CultureInfo.InvariantCulture));
            }
            else if (o is IDictionary)
            {
                var sep = string.Empty;
                sb.Append('{');
                foreach (DictionaryEntry kv in (IDictionary)o)
                {
                    // Keys are turned into strings with the invariant culture, so an int key 3 is
                    // written as "3".
                    WritePair(sb, ref sep, Convert.ToString(kv.Key, CultureInfo.InvariantCulture), kv.Value);
                }
                sb.Append('}');
            }
            else if (o is IEnumerable)
            {
                var sep = string.Empty;
                sb.Append('[');
                foreach (var i in (IEnumerable)o)
                {
                    sb.Append(sep);
                    sep = ",";
                    Write(sb, i);
                }
                sb.Append(']');
            }
            else
            {
                // Other objects are written by their public instance fields, then their public
                // readable properties.
                var sep = string.Empty;
                var t = o.GetType();
                sb.Append('{');
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    WritePair(sb, ref sep, f.Name, f.GetValue(o));
                }
                // Indexers need arguments and write-only properties have no getter, so both are
                // skipped.
                foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (p.GetGetMethod() != null && p.GetIndexParameters().Length == 0)
                    {
                        WritePair(sb, ref sep, p.Name, p.GetValue(o, null));
                    }
                }
                sb.Append('}');
            }
        }

        /// <summary>
        /// The caller's separator starts empty, so the first pair gets no comma; it is then set to
        /// "," through ref so each later pair is preceded by one.
        /// </summary>
        private static void WritePair(StringBuilder sb, ref string sep, string name, object value)
        {
            sb.Append(sep);
            sep = ",";
            WriteString(sb, name);
            sb.Append(':');
            Write(sb, value);
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
