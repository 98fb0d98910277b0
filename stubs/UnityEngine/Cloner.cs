// Stand-in for the Unity engine: Object.Instantiate, a deep copy of a hierarchy with its components'
// serialized fields, references inside the copy pointing at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original, Transform parent)
        {
            GameObject rootOriginal = original as GameObject;
            if (rootOriginal == null)
            {
                Component c = original as Component;
                if (c == null) return CloneAsset(original);
                rootOriginal = c.gameObject;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            EngineLoop.Batch(() =>
            {
                copy = CopyTree(rootOriginal, map);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
                copy.name = rootOriginal.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
            });
            return map[original];
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform t = source.transform is RectTransform ? new RectTransform() : new Transform();
            GameObject go = new GameObject(source.name, t);
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = t;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            RectTransform rect = t as RectTransform;
            if (rect != null)
            {
                RectTransform r = (RectTransform)source.transform;
                rect.anchorMin = r.anchorMin;
                rect.anchorMax = r.anchorMax;
                rect.pivot = r.pivot;
                rect.sizeDelta = r.sizeDelta;
            }
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || c._destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AddClonedComponent(cc);
                map[c] = cc;
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled) ((Behaviour)cc).enabled = false;
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(t, false);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null stays null, while Unity's serializer gives a field of a [Serializable] class
            // type a new instance in place of null.
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map), i);
                return copy;
            }
            if (value is IList && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if ((type.IsDefined(typeof(SerializableAttribute), false) || value is Events.UnityEventBase) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(type, true);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        // Every field of the nested object is copied, including private fields
                        // without SerializeField, while Unity copies only the fields it
                        // serializes.
                        if (!f.IsLiteral && !f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(value), map));
                    }
                }
                return copy;
            }
            // A field of a class type without [Serializable] ends up sharing the original's
            // object, while Unity does not serialize such a field and leaves the clone's own
            // initial value.
            return value;
        }
    }
}
