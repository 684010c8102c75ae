// Stand-in for SimpleJson's static SimpleJson class: JSON text ↔ JsonObject / JsonArray / long / double / bool / string / null.
// Parsing hands on to System.Text.Json; integers come back as long, other numbers as double.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJson
{
    public static class SimpleJson
    {
        private static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static object DeserializeObject(string json)
        {
            // Bad JSON throws System.Text.Json's JsonException here, where SimpleJson throws
            // SerializationException; comments in the text are skipped, which SimpleJson's own
            // parser does not accept.
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                return ToValue(doc.RootElement);
            }
        }

        public static string SerializeObject(object json)
        {
            StringBuilder builder = new StringBuilder();
            Write(builder, json);
            return builder.ToString();
        }

        private static object ToValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = ToValue(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonArray array = new JsonArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        array.Add(ToValue(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    string raw = e.GetRawText();
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(StringBuilder b, object value)
        {
            if (value == null)
            {
                b.Append("null");
            }
            else if (value is string || value is char)
            {
                WriteString(b, value.ToString());
            }
            else if (value is bool)
            {
                b.Append((bool)value ? "true" : "false");
            }
            else if (value is Enum)
            {
                b.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is double || value is float)
            {
                double d = Convert.ToDouble(value);
                b.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else if (value is IFormattable && value.GetType().IsPrimitive || value is decimal)
            {
                b.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                IDictionary dict = (IDictionary)value;
                bool first = true;
                b.Append('{');
                foreach (DictionaryEntry entry in dict)
                {
                    WriteMember(b, ref first, Convert.ToString(entry.Key, CultureInfo.InvariantCulture), entry.Value);
                }
                b.Append('}');
            }
            else if (value is JsonObject)
            {
                bool first = true;
                b.Append('{');
                foreach (var pair in (JsonObject)value)
                {
                    WriteMember(b, ref first, pair.Key, pair.Value);
                }
                b.Append('}');
            }
            else if (value is IEnumerable)
            {
                bool first = true;
                b.Append('[');
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        b.Append(',');
                    }
                    first = false;
                    Write(b, item);
                }
                b.Append(']');
            }
            else
            {
                // Any other object is written as the JSON string of its ToString(), unlike
                // SimpleJson, whose default serializer strategy writes an object's public fields
                // and properties as members.
                WriteString(b, value.ToString());
            }
        }

        private static void WriteMember(StringBuilder b, ref bool first, string key, object value)
        {
            if (!first)
            {
                b.Append(',');
            }
            first = false;
            WriteString(b, key);
            b.Append(':');
            Write(b, value);
        }

        private static void WriteString(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\b': b.Append("\\b"); break;
                    case '\f': b.Append("\\f"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            b.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            b.Append(c);
                        }
                        break;
                }
            }
            b.Append('"');
        }
    }
}
