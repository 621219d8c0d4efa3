// Stand-in for Unity's Object.Instantiate copying (headless, for this project): a deep copy of the object tree,
// each component copied field by field, references into the copied tree pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position)
        {
            GameObject l_srcRoot = original is GameObject g ? g : (original as Component)?.gameObject;
            if (l_srcRoot == null)
            {
                Object l_copy = original.ShallowCopy();
                l_copy.name = original.name + "(Clone)";
                return l_copy;
            }

            Dictionary<object, object> l_map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject l_root = CopyTree(l_srcRoot, l_map);
            l_root.name = l_srcRoot.name + "(Clone)";
            foreach (KeyValuePair<object, object> l_pair in new List<KeyValuePair<object, object>>(l_map))
                if (l_pair.Key is Component c && !(c is Transform)) CopyFields(c, l_pair.Value, c.GetType(), l_map);

            Transform l_srcT = l_srcRoot.transform;
            Transform l_t = l_root.transform;
            l_root.m_scene = Engine.NewObjectScene();
            if (position != null)
            {
                l_t.position = position.Value;
                l_t.eulerAngles = Vector3.zero;
            }
            else
            {
                l_t.position = l_srcT.position;
                l_t.eulerAngles = l_srcT.eulerAngles;
            }
            Life.Refresh(l_root);
            return (Object)l_map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject l_go = new GameObject(src.name, false);
            l_go.m_activeSelf = src.m_activeSelf;
            l_go.tag = src.tag;
            map[src] = l_go;
            foreach (Component c in src.m_components)
            {
                Component l_copy = (Component)Activator.CreateInstance(c.GetType(), true);
                l_go.Attach(l_copy);
                map[c] = l_copy;
                if (c is Transform t)
                {
                    Transform l_t = (Transform)l_copy;
                    l_t.localPosition = t.localPosition;
                    l_t.localScale = t.localScale;
                    l_t.localEulerAngles = t.localEulerAngles;
                    if (t is RectTransform rt) ((RectTransform)l_t).anchoredPosition = rt.anchoredPosition;
                }
            }
            foreach (Transform child in src.transform.m_children)
            {
                GameObject l_child = CopyTree(child.gameObject, map);
                l_child.transform.m_parent = l_go.transform;
                l_go.transform.m_children.Add(l_child.transform);
            }
            return l_go;
        }

        // All instance fields through the type hierarchy, except the engine's own bookkeeping.
        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
                // Every instance field is copied, private and non-serialized ones included,
                // whereas Unity's Instantiate copies only serialized fields and leaves the others
                // at their initial values.
                foreach (FieldInfo f in t.GetFields(FIELDS))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object l_mapped) ? l_mapped : o;
            Type l_type = v.GetType();
            if (l_type.IsValueType || v is string) return v;
            if (map.TryGetValue(v, out object l_done)) return l_done;
            if (v is Array a && a.Rank == 1)
            {
                Array l_array = Array.CreateInstance(l_type.GetElementType(), a.Length);
                map[v] = l_array;
                for (int i = 0; i < a.Length; i++) l_array.SetValue(CopyValue(a.GetValue(i), map), i);
                return l_array;
            }
            if (l_type.IsGenericType && l_type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l_list = (IList)Activator.CreateInstance(l_type);
                map[v] = l_list;
                foreach (object e in (IList)v) l_list.Add(CopyValue(e, map));
                return l_list;
            }
            // A [Serializable] class of the game's or the stand-ins' own (e.g. UnityEvent, a clip list entry) is copied
            // as the engine's serializer would; everything else is shared.
            if (l_type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(l_type)
                && !(l_type.Namespace ?? "").StartsWith("System"))
            {
                object l_copy = RuntimeHelpers.GetUninitializedObject(l_type);
                map[v] = l_copy;
                CopyFields(v, l_copy, l_type, map);
                return l_copy;
            }
            // Anything else, such as a Dictionary, is shared between original and copy in this
            // stub, whereas Unity does not copy such unserialized fields at all.
            return v;
        }
    }
}
