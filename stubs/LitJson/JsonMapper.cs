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
    /// Maps JSON text to JsonData or to plain data classes and back. Objects map to public instance fields and to
    /// public properties with a public getter and setter; unknown keys are skipped; enums are written as numbers.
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
            if (type == typeof(JsonData))
            {
                return data;
            }
            Type nullableOf = Nullable.GetUnderlyingType(type);
            if (data == null || data.Type == JsonType.None)
            {
                return null;
            }
            if (nullableOf != null)
            {
                type = nullableOf;
            }
            if (type == typeof(object))
            {
                return NaturalValue(data);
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
                if (data.Type == JsonType.String)
                {
                    return bool.Parse(data.RawString);
                }
                throw Mismatch(data, type);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return ToNumber(data, type);
            }
            if (type == typeof(DateTime))
            {
                if (data.Type != JsonType.String)
                {
                    throw Mismatch(data, type);
                }
                return DateTime.Parse(data.RawString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type.IsArray)
            {
                return ToArray(data, type, depth);
            }
            Type dictionaryType = FindGeneric(type, typeof(IDictionary<,>));
            if (dictionaryType != null || typeof(IDictionary).IsAssignableFrom(type))
            {
                return ToDictionary(data, type, dictionaryType, depth);
            }
            Type collectionType = FindGeneric(type, typeof(ICollection<>));
            if (collectionType == null && type.IsInterface && type.IsGenericType)
            {
                collectionType = FindGeneric(type, typeof(IEnumerable<>));
            }
            if (collectionType != null || typeof(IList).IsAssignableFrom(type))
            {
                return ToCollection(data, type, collectionType, depth);
            }
            return ToPlainObject(data, type, depth);
        }

        private static object NaturalValue(JsonData data)
        {
            switch (data.Type)
            {
                case JsonType.String:
                    return data.RawString;
                case JsonType.Int:
                    return data.RawInt;
                case JsonType.Long:
                    return data.RawLong;
                case JsonType.Double:
                    return data.RawDouble;
                case JsonType.Boolean:
                    return data.RawBoolean;
                default:
                    return data;
            }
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
                        if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                        {
                            return Convert.ChangeType(data.RawDouble, type, CultureInfo.InvariantCulture);
                        }
                        break;
                    case JsonType.String:
                        if (type != typeof(char))
                        {
                            return Convert.ChangeType(data.RawString, type, CultureInfo.InvariantCulture);
                        }
                        if (data.RawString != null && data.RawString.Length == 1)
                        {
                            return data.RawString[0];
                        }
                        break;
                }
            }
            catch (FormatException e)
            {
                throw new InvalidCastException("Can't read " + data.ToJson() + " as " + type, e);
            }
            catch (OverflowException e)
            {
                throw new InvalidCastException("Can't read " + data.ToJson() + " as " + type, e);
            }
            throw Mismatch(data, type);
        }

        private static object ToArray(JsonData data, Type type, int depth)
        {
            if (data.Type != JsonType.Array || type.GetArrayRank() != 1)
            {
                throw Mismatch(data, type);
            }
            Type elementType = type.GetElementType();
            Array array = Array.CreateInstance(elementType, data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                array.SetValue(ConvertItem(data[i], elementType, depth), i);
            }
            return array;
        }

        private static object ToCollection(JsonData data, Type type, Type collectionType, int depth)
        {
            if (data.Type != JsonType.Array)
            {
                throw Mismatch(data, type);
            }
            Type elementType = collectionType != null ? collectionType.GetGenericArguments()[0] : typeof(object);
            object collection;
            if (type.IsInterface || type.IsAbstract)
            {
                Type listType = typeof(List<>).MakeGenericType(elementType);
                if (!type.IsAssignableFrom(listType))
                {
                    throw Mismatch(data, type);
                }
                collection = Activator.CreateInstance(listType);
            }
            else
            {
                collection = Activator.CreateInstance(type, true);
            }
            IList list = collection as IList;
            MethodInfo add = null;
            if (list == null)
            {
                add = typeof(ICollection<>).MakeGenericType(elementType).GetMethod("Add");
            }
            for (int i = 0; i < data.Count; i++)
            {
                object item = ConvertItem(data[i], elementType, depth);
                if (list != null)
                {
                    list.Add(item);
                }
                else
                {
                    add.Invoke(collection, new object[] { item });
                }
            }
            return collection;
        }

        private static object ToDictionary(JsonData data, Type type, Type dictionaryType, int depth)
        {
            if (data.Type != JsonType.Object)
            {
                throw Mismatch(data, type);
            }
            Type keyType = dictionaryType != null ? dictionaryType.GetGenericArguments()[0] : typeof(string);
            Type valueType = dictionaryType != null ? dictionaryType.GetGenericArguments()[1] : typeof(object);
            object dictionary;
            if (type.IsInterface || type.IsAbstract)
            {
                Type concrete = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
                if (!type.IsAssignableFrom(concrete))
                {
                    throw Mismatch(data, type);
                }
                dictionary = Activator.CreateInstance(concrete);
            }
            else
            {
                dictionary = Activator.CreateInstance(type, true);
            }
            IDictionary plain = dictionary as IDictionary;
            PropertyInfo indexer = null;
            if (plain == null)
            {
                indexer = typeof(IDictionary<,>).MakeGenericType(keyType, valueType).GetProperty("Item");
            }
            foreach (var member in data.ObjectMembers())
            {
                object key = ConvertKey(member.Key, keyType);
                object value = ConvertItem(member.Value, valueType, depth);
                if (plain != null)
                {
                    plain[key] = value;
                }
                else
                {
                    indexer.SetValue(dictionary, value, new object[] { key });
                }
            }
            return dictionary;
        }

        private static object ConvertKey(string key, Type keyType)
        {
            if (keyType == typeof(string) || keyType == typeof(object))
            {
                return key;
            }
            if (keyType.IsEnum)
            {
                return Enum.Parse(keyType, key, true);
            }
            return Convert.ChangeType(key, keyType, CultureInfo.InvariantCulture);
        }

        /// <summary>An item of an array or dictionary: a JSON null becomes the element type's default.</summary>
        private static object ConvertItem(JsonData data, Type type, int depth)
        {
            object value = ConvertValue(data, type, depth + 1);
            if (value == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
            {
                return Activator.CreateInstance(type);
            }
            return value;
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
                MemberInfo target = FindWritableMember(type, member.Key);
                if (target == null)
                {
                    continue;
                }
                FieldInfo field = target as FieldInfo;
                Type memberType = field != null ? field.FieldType : ((PropertyInfo)target).PropertyType;
                object value = ConvertValue(member.Value, memberType, depth + 1);
                if (value == null && memberType.IsValueType && Nullable.GetUnderlyingType(memberType) == null)
                {
                    continue;
                }
                if (field != null)
                {
                    field.SetValue(instance, value);
                }
                else
                {
                    ((PropertyInfo)target).SetValue(instance, value, null);
                }
            }
            return instance;
        }

        private static MemberInfo FindWritableMember(Type type, string name)
        {
            MemberInfo found = FindWritableMember(type, name, StringComparison.Ordinal);
            if (found == null)
            {
                found = FindWritableMember(type, name, StringComparison.OrdinalIgnoreCase);
            }
            return found;
        }

        private static MemberInfo FindWritableMember(Type type, string name, StringComparison comparison)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsInitOnly && string.Equals(field.Name, name, comparison))
                {
                    return field;
                }
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0 && property.GetSetMethod() != null
                    && string.Equals(property.Name, name, comparison))
                {
                    return property;
                }
            }
            return null;
        }

        private static Type FindGeneric(Type type, Type definition)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            {
                return type;
            }
            foreach (Type face in type.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == definition)
                {
                    return face;
                }
            }
            return null;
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
            JsonData data = obj as JsonData;
            if (data != null)
            {
                JsonText.WriteData(sb, data);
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
            if (obj is char)
            {
                JsonText.WriteString(sb, obj.ToString());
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
            if (obj is decimal)
            {
                sb.Append(((decimal)obj).ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (type.IsPrimitive)
            {
                sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
                return;
            }
            if (obj is DateTime)
            {
                JsonText.WriteString(sb, ((DateTime)obj).ToString("o", CultureInfo.InvariantCulture));
                return;
            }
            IDictionary dictionary = obj as IDictionary;
            if (dictionary != null)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    JsonText.WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    WriteValue(sb, entry.Value, depth + 1);
                }
                sb.Append('}');
                return;
            }
            IEnumerable sequence = obj as IEnumerable;
            if (sequence != null)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in sequence)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    WriteValue(sb, item, depth + 1);
                }
                sb.Append(']');
                return;
            }
            WritePlainObject(sb, obj, type, depth);
        }

        private static void WritePlainObject(StringBuilder sb, object obj, Type type, int depth)
        {
            sb.Append('{');
            bool first = true;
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
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length != 0 || property.GetGetMethod() == null
                    || property.GetSetMethod() == null)
                {
                    continue;
                }
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                JsonText.WriteString(sb, property.Name);
                sb.Append(':');
                WriteValue(sb, property.GetValue(obj, null), depth + 1);
            }
            sb.Append('}');
        }
    }
}
