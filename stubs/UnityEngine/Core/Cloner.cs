// Instantiate's copy of an object tree: new components, serialized fields copied, references inside the tree remapped
// (plain stand-in of the Unity engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static GameObject CloneTree(GameObject source, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, bool intoScene = true)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, c.GetType(), map, 0);
            }
            copy.name = source.name + "(Clone)";
            if (parent != null)
            {
                copy.transform.m_ParentInternal(parent);
                if (worldPositionStays)
                {
                    copy.transform.position = source.transform.position;
                    copy.transform.rotation = source.transform.rotation;
                }
            }
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (rotation.HasValue)
                copy.transform.rotation = rotation.Value;
            if (intoScene && (parent == null || parent.gameObject.m_InScene))
                Engine.MarkInScene(copy);
            return copy;
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            RectTransform st = (RectTransform)source.transform, ct = (RectTransform)copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localEulerAngles = st.localEulerAngles;
            ct.localScale = st.localScale;
            ct.sizeDelta = st.sizeDelta;
            ct.anchorMin = st.anchorMin;
            ct.anchorMax = st.anchorMax;
            ct.pivot = st.pivot;
            map[st] = ct;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = copy;
                copy.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                if (child.m_Destroyed)
                    continue;
                GameObject childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.m_ParentInternal(ct);
            }
            return copy;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                return false;
            if (f.DeclaringType.Assembly == s_Engine)
                return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!IsSerialized(f))
                        continue;
                    object value = f.GetValue(from);
                    if (CopyValue(value, f.FieldType, map, depth, out object copied, f.DeclaringType.Assembly == s_Engine))
                        f.SetValue(to, copied);
                }
            }
        }

        static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object copied, bool engineField)
        {
            copied = value;
            if (value == null || type.IsPrimitive || type.IsEnum || value is string)
                return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object mapped))
                    copied = mapped;
                return true;
            }
            // Any struct is copied whole here, so an Object reference inside a struct field still
            // points into the source tree. Unity copies a custom struct only if it is marked
            // Serializable, and it remaps the references inside it to the copies, as it does for
            // plain fields.
            if (type.IsValueType)
                return true;
            if (depth > 8)
                return engineField;
            if (value is Array array)
            {
                Type element = array.GetType().GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    CopyValue(array.GetValue(i), element, map, depth + 1, out object e, engineField);
                    copy.SetValue(e, i);
                }
                copied = copy;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = vt.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    CopyValue(item, element, map, depth + 1, out object e, engineField);
                    copy.Add(e);
                }
                copied = copy;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(vt, true);
                CopyFields(value, copy, vt, map, depth + 1);
                copied = copy;
                return true;
            }
            return engineField;
        }
    }
}
