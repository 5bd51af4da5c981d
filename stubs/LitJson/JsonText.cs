// Working replacement of LitJson's reading and writing of JSON text, written from the game's callers.
using System;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    /// <summary>Turns JSON text into JsonData (through System.Text.Json) and writes JSON text.</summary>
    internal static class JsonText
    {
        private static readonly JsonDocumentOptions ParseOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = 256
        };

        /// <summary>Parses JSON text; returns null for empty text or a JSON null.</summary>
        public static JsonData Parse(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException("json");
            }
            if (json.Trim().Length == 0)
            {
                return null;
            }
            // Single-quoted strings are rejected here, whereas LitJson's reader accepts them by
            // default.
            using (JsonDocument document = JsonDocument.Parse(json, ParseOptions))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JsonData FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonData obj = new JsonData();
                    obj.MakeObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = FromElement(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonData array = new JsonData();
                    array.MakeArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JsonData(element.GetString());
                case JsonValueKind.Number:
                    int intValue;
                    if (element.TryGetInt32(out intValue))
                    {
                        return new JsonData(intValue);
                    }
                    long longValue;
                    if (element.TryGetInt64(out longValue))
                    {
                        return new JsonData(longValue);
                    }
                    return new JsonData(element.GetDouble());
                case JsonValueKind.True:
                    return new JsonData(true);
                case JsonValueKind.False:
                    return new JsonData(false);
                default:
                    return null;
            }
        }

        public static void WriteData(StringBuilder sb, JsonData data)
        {
            if (data == null)
            {
                sb.Append("null");
                return;
            }
            switch (data.Type)
            {
                case JsonType.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (var member in data.ObjectMembers())
                    {
                        if (!first)
                        {
                            sb.Append(',');
                        }
                        first = false;
                        WriteString(sb, member.Key);
                        sb.Append(':');
                        WriteData(sb, member.Value);
                    }
                    sb.Append('}');
                    break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < data.ArrayItems.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        WriteData(sb, data.ArrayItems[i]);
                    }
                    sb.Append(']');
                    break;
                case JsonType.String:
                    WriteString(sb, data.RawString);
                    break;
                case JsonType.Int:
                    sb.Append(data.RawInt.ToString(CultureInfo.InvariantCulture));
                    break;
                case JsonType.Long:
                    sb.Append(data.RawLong.ToString(CultureInfo.InvariantCulture));
                    break;
                case JsonType.Double:
                    WriteDouble(sb, data.RawDouble);
                    break;
                case JsonType.Boolean:
                    sb.Append(data.RawBoolean ? "true" : "false");
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }

        /// <summary>Writes a double so that it reads back as a double: "2.0", "0.1", "1E+20".</summary>
        public static void WriteDouble(StringBuilder sb, double value)
        {
            WriteNumber(sb, double.IsNaN(value) || double.IsInfinity(value) ? null : value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void WriteFloat(StringBuilder sb, float value)
        {
            WriteNumber(sb, float.IsNaN(value) || float.IsInfinity(value) ? null : value.ToString("R", CultureInfo.InvariantCulture));
        }

        static void WriteNumber(StringBuilder sb, string text)
        {
            if (text == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append(text);
            if (text.IndexOf('.') < 0 && text.IndexOf('E') < 0)
            {
                sb.Append(".0");
            }
        }

        public static void WriteString(StringBuilder sb, string value)
        {
            if (value == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"':
                        sb.Append("\\\"");
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    case '\b':
                        sb.Append("\\b");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    default:
                        if (c < ' ' || c == '\u2028' || c == '\u2029')
                        {
                            sb.Append("\\u");
                            sb.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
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
