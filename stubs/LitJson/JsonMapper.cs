// Working replacement of LitJson's JsonMapper, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// Maps JSON text to JsonData or to plain data classes and back. Objects map to public instance fields; lists to
    /// List&lt;T&gt;; unknown keys are skipped; enums are written as numbers.
    /// </summary>
    public static class JsonMapper
    {
        private const int MaxDepth = 100;

        public static JsonData ToObject(string json)
        {
            return JsonText.Parse(json);
        }

        public static T ToObject<T>(string json)
        {
            JsonData data = JsonText.Parse(json);
            object value = ConvertValue(data, typeof(T), 0);
            return value == null ? default(T) : (T)value;
        }

        public static string ToJson(object obj)
        {
            StringBuilder sb = new StringBuilder();
            WriteValue(sb, obj, 0);
            return sb.ToString();
        }

        // ---- reading ----

        private static object ConvertValue(JsonData data, Type type, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new InvalidOperationException("JSON is nested too deeply to map to " + type);
            }
            if (data == null || data.Type == JsonType.None)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return data.Type == JsonType.String ? data.RawString : ScalarText(data, type);
            }
            if (type.IsEnum)
            {
                if (data.Type == JsonType.String)
                {
                    return Enum.Parse(type, data.RawString, true);
                }
                return Enum.ToObject(type, ToNumber(data, Enum.GetUnderlyingType(type)));
            }
            if (type == typeof(bool))
            {
                if (data.Type == JsonType.Boolean)
                {
                    return data.RawBoolean;
                }
                throw Mismatch(data, type);
            }
            if (type.IsPrimitive)
            {
                return ToNumber(data, type);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return ToList(data, type, depth);
            }
            // A Dictionary is not read as a key/value map here, unlike LitJson; it goes through
            // the field mapping and comes out empty.
            return ToPlainObject(data, type, depth);
        }

        private static string ScalarText(JsonData data, Type type)
        {
            if (data.Type == JsonType.Object || data.Type == JsonType.Array)
            {
                throw Mismatch(data, type);
            }
            return data.ToString();
        }

        private static object ToNumber(JsonData data, Type type)
        {
            try
            {
                switch (data.Type)
                {
                    case JsonType.Int:
                        return Convert.ChangeType(data.RawInt, type, CultureInfo.InvariantCulture);
                    case JsonType.Long:
                        return Convert.ChangeType(data.RawLong, type, CultureInfo.InvariantCulture);
                    case JsonType.Double:
                        if (type == typeof(float) || type == typeof(double))
                        {
                            return Convert.ChangeType(data.RawDouble, type, CultureInfo.InvariantCulture);
                        }
                        break;
                }
            }
            catch (OverflowException e)
            {
                throw new InvalidCastException("Can't read " + data.ToJson() + " as " + type, e);
            }
            throw Mismatch(data, type);
        }

        private static object ToList(JsonData data, Type type, int depth)
        {
            if (data.Type != JsonType.Array)
            {
                throw Mismatch(data, type);
            }
            Type elementType = type.GetGenericArguments()[0];
            IList list = (IList)Activator.CreateInstance(type);
            for (int i = 0; i < data.Count; i++)
            {
                object item = ConvertValue(data[i], elementType, depth + 1);
                // A JSON null becomes the element type's default.
                if (item == null && elementType.IsValueType)
                {
                    item = Activator.CreateInstance(elementType);
                }
                list.Add(item);
            }
            return list;
        }

        private static object ToPlainObject(JsonData data, Type type, int depth)
        {
            if (data.Type != JsonType.Object || type.IsInterface || type.IsAbstract)
            {
                throw Mismatch(data, type);
            }
            object instance = Activator.CreateInstance(type, true);
            foreach (var member in data.ObjectMembers())
            {
                // Only public instance fields are filled; LitJson's mapper also fills writable
                // public properties.
                FieldInfo field = type.GetField(member.Key, BindingFlags.Public | BindingFlags.Instance);
                if (field == null || field.IsInitOnly)
                {
                    continue;
                }
                object value = ConvertValue(member.Value, field.FieldType, depth + 1);
                if (value == null && field.FieldType.IsValueType)
                {
                    continue;
                }
                field.SetValue(instance, value);
            }
            return instance;
        }

        private static Exception Mismatch(JsonData data, Type type)
        {
            string json = data.ToJson();
            if (json.Length > 80)
            {
                json = json.Substring(0, 80) + "...";
            }
            return new InvalidCastException("Can't assign the JSON value " + json + " to type " + type);
        }

        // ---- writing ----

        private static void WriteValue(StringBuilder sb, object obj, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new InvalidOperationException("Object graph is nested too deeply (a reference cycle?) to write as JSON");
            }
            if (obj == null)
            {
                sb.Append("null");
                return;
            }
            string text = obj as string;
            if (text != null)
            {
                JsonText.WriteString(sb, text);
                return;
            }
            Type type = obj.GetType();
            if (type.IsEnum)
            {
                object number = Convert.ChangeType(obj, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture);
                sb.Append(Convert.ToString(number, CultureInfo.InvariantCulture));
                return;
            }
            if (obj is bool)
            {
                sb.Append((bool)obj ? "true" : "false");
                return;
            }
            if (obj is double)
            {
                JsonText.WriteDouble(sb, (double)obj);
                return;
            }
            if (obj is float)
            {
                JsonText.WriteFloat(sb, (float)obj);
                return;
            }
            if (type.IsPrimitive)
            {
                sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
                return;
            }
            IList list = obj as IList;
            if (list != null)
            {
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    WriteValue(sb, list[i], depth + 1);
                }
                sb.Append(']');
                return;
            }
            sb.Append('{');
            bool first = true;
            // Only public fields are written. LitJson's ToJson also writes readable public
            // properties and writes a dictionary's entries, which here come out as {}.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                JsonText.WriteString(sb, field.Name);
                sb.Append(':');
                WriteValue(sb, field.GetValue(obj), depth + 1);
            }
            sb.Append('}');
        }
    }
}
