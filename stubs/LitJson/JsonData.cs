// Working replacement of LitJson's JsonData, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    internal enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }

    /// <summary>
    /// A JSON value: object (keys kept in insertion order), array, string, int, long, double or bool.
    /// A JSON null inside an object or array is held as a null reference, as LitJson does.
    /// A new JsonData() is uninitialised and becomes an object on its first string-key set, an array on its first Add.
    /// </summary>
    public class JsonData
    {
        private JsonType type;
        private string instString;
        private int instInt;
        private long instLong;
        private double instDouble;
        private bool instBoolean;
        private List<JsonData> instArray;
        private List<string> objectKeys;
        private Dictionary<string, JsonData> objectValues;

        public JsonData()
        {
        }

        public JsonData(bool value)
        {
            type = JsonType.Boolean;
            instBoolean = value;
        }

        public JsonData(int value)
        {
            type = JsonType.Int;
            instInt = value;
        }

        public JsonData(long value)
        {
            type = JsonType.Long;
            instLong = value;
        }

        public JsonData(double value)
        {
            type = JsonType.Double;
            instDouble = value;
        }

        public JsonData(string value)
        {
            type = JsonType.String;
            instString = value;
        }

        internal JsonType Type
        {
            get { return type; }
        }

        public bool IsArray
        {
            get { return type == JsonType.Array; }
        }

        public bool IsObject
        {
            get { return type == JsonType.Object; }
        }

        /// <summary>Number of members of an object or items of an array (0 while uninitialised).</summary>
        public int Count
        {
            get
            {
                if (type == JsonType.Array)
                {
                    return instArray.Count;
                }
                if (type == JsonType.Object)
                {
                    return objectKeys.Count;
                }
                // An uninitialised instance counts as 0 here, whereas LitJson throws
                // InvalidOperationException because the instance must be initialised first.
                if (type == JsonType.None)
                {
                    return 0;
                }
                throw new InvalidOperationException("Instance of JsonData is not a collection");
            }
        }

        /// <summary>The keys of an object, in insertion order.</summary>
        public ICollection<string> Keys
        {
            get
            {
                if (type == JsonType.None)
                {
                    EnsureObject();
                }
                if (type != JsonType.Object)
                {
                    throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                }
                return objectKeys.AsReadOnly();
            }
        }

        public JsonData this[string key]
        {
            get
            {
                EnsureObject();
                JsonData value;
                if (!objectValues.TryGetValue(key, out value))
                {
                    throw new KeyNotFoundException("The given key '" + key + "' was not present in the JsonData object.");
                }
                return value;
            }
            set
            {
                EnsureObject();
                if (!objectValues.ContainsKey(key))
                {
                    objectKeys.Add(key);
                }
                objectValues[key] = value;
            }
        }

        public JsonData this[int index]
        {
            get
            {
                EnsureArray();
                return instArray[index];
            }
            set
            {
                EnsureArray();
                instArray[index] = value;
            }
        }

        /// <summary>Appends to an array (an uninitialised instance becomes an array) and returns the new item's index.</summary>
        public int Add(JsonData value)
        {
            EnsureArray();
            instArray.Add(value);
            return instArray.Count - 1;
        }

        /// <summary>
        /// The game framework's accessor: the member's text (as ToString gives it) when this is an object holding
        /// a non-null value under the key, otherwise the default.
        /// </summary>
        public string TryGetString(string key, string defaultValue = null)
        {
            if (type != JsonType.Object || key == null)
            {
                return defaultValue;
            }
            JsonData value;
            if (!objectValues.TryGetValue(key, out value) || value == null)
            {
                return defaultValue;
            }
            return value.ToString();
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            JsonText.WriteData(sb, this);
            return sb.ToString();
        }

        /// <summary>A string's raw text, a number's invariant text, "True"/"False", or the JSON of an object or array.</summary>
        public override string ToString()
        {
            // For an object or array this returns its JSON text and for an uninitialised instance
            // an empty string, where LitJson returns "JsonData object", "JsonData array" and
            // "Uninitialized JsonData". A double is formatted with "R" and the invariant culture,
            // whereas LitJson uses the current culture.
            switch (type)
            {
                case JsonType.String:
                    return instString ?? string.Empty;
                case JsonType.Int:
                    return instInt.ToString(CultureInfo.InvariantCulture);
                case JsonType.Long:
                    return instLong.ToString(CultureInfo.InvariantCulture);
                case JsonType.Double:
                    return instDouble.ToString("R", CultureInfo.InvariantCulture);
                case JsonType.Boolean:
                    return instBoolean.ToString();
                case JsonType.Object:
                case JsonType.Array:
                    return ToJson();
                default:
                    return string.Empty;
            }
        }

        internal IEnumerable<KeyValuePair<string, JsonData>> ObjectMembers()
        {
            foreach (string key in objectKeys)
            {
                yield return new KeyValuePair<string, JsonData>(key, objectValues[key]);
            }
        }

        internal List<JsonData> ArrayItems
        {
            get { return instArray; }
        }

        internal string RawString
        {
            get { return instString; }
        }

        internal int RawInt
        {
            get { return instInt; }
        }

        internal long RawLong
        {
            get { return instLong; }
        }

        internal double RawDouble
        {
            get { return instDouble; }
        }

        internal bool RawBoolean
        {
            get { return instBoolean; }
        }

        /// <summary>Turns an uninitialised instance into an empty object.</summary>
        internal void MakeObject()
        {
            EnsureObject();
        }

        /// <summary>Turns an uninitialised instance into an empty array.</summary>
        internal void MakeArray()
        {
            EnsureArray();
        }

        private void EnsureObject()
        {
            if (type == JsonType.Object)
            {
                return;
            }
            if (type != JsonType.None)
            {
                throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            }
            type = JsonType.Object;
            objectKeys = new List<string>();
            objectValues = new Dictionary<string, JsonData>();
        }

        private void EnsureArray()
        {
            if (type == JsonType.Array)
            {
                return;
            }
            if (type != JsonType.None)
            {
                throw new InvalidOperationException("Instance of JsonData is not a list");
            }
            type = JsonType.Array;
            instArray = new List<JsonData>();
        }

        public static implicit operator JsonData(bool value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(int value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(long value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(double value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(string value)
        {
            // A null string gives null here, not a JsonData holding a null string as LitJson
            // gives.
            return value == null ? null : new JsonData(value);
        }

        public static explicit operator bool(JsonData data)
        {
            if (data == null || data.type != JsonType.Boolean)
            {
                throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            }
            return data.instBoolean;
        }

        public static explicit operator int(JsonData data)
        {
            if (data != null && data.type == JsonType.Int)
            {
                return data.instInt;
            }
            if (data != null && data.type == JsonType.Long && data.instLong >= int.MinValue && data.instLong <= int.MaxValue)
            {
                return (int)data.instLong;
            }
            throw new InvalidCastException("Instance of JsonData doesn't hold an int");
        }

        public static explicit operator long(JsonData data)
        {
            if (data != null && data.type == JsonType.Long)
            {
                return data.instLong;
            }
            if (data != null && data.type == JsonType.Int)
            {
                return data.instInt;
            }
            throw new InvalidCastException("Instance of JsonData doesn't hold a long");
        }

        public static explicit operator double(JsonData data)
        {
            if (data != null && data.type == JsonType.Double)
            {
                return data.instDouble;
            }
            if (data != null && data.type == JsonType.Int)
            {
                return data.instInt;
            }
            if (data != null && data.type == JsonType.Long)
            {
                return data.instLong;
            }
            throw new InvalidCastException("Instance of JsonData doesn't hold a double");
        }

        public static explicit operator string(JsonData data)
        {
            if (data == null)
            {
                return null;
            }
            if (data.type != JsonType.String)
            {
                throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            }
            return data.instString;
        }
    }
}
