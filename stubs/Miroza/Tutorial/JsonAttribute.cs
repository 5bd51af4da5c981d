// Working replacement of the maker's [Json] attribute (Miroza.Tutorial): marks a tutorial step's field that is read from
// the tutorial file under a key; part of the replacement of the Miroza framework, written from the game's callers.
using System;

namespace Miroza.Tutorial
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class JsonAttribute : Attribute
    {
        /// <summary>The key in the step's JSON object.</summary>
        public string Key { get; private set; }
        /// <summary>parent (the key of the switch this field belongs to) and description are editor hints.</summary>
        public JsonAttribute(string key, string parent = "", string description = "")
        {
            Key = key;
        }
    }
}
