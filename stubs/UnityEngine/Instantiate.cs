// Stand-in for Unity's Object.Instantiate copy: a whole hierarchy with its components' serialized field values;
// references to objects inside the copied hierarchy point at their copies.
#pragma warning disable SYSLIB0050 // [Serializable] and [NonSerialized] are the rules Unity serializes by
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        // Fields a prefab file set on a template's component: copied even where Unity would not serialize them.
        internal static readonly Dictionary<Component, HashSet<string>> prefabFields = new Dictionary<Component, HashSet<string>>();
        static readonly Assembly engine = typeof(Object).Assembly;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
            if (srcGo == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            Lifecycle.suspended++;
            GameObject root;
            try
            {
                root = CopyTree(srcGo, map);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    var from = pair.Key as Component;
                    if (from != null && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                }
                Transform t = root.transform;
                Transform src = srcGo.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (worldStays)
                    {
                        t.position = src.position;
                        t.rotation = src.rotation;
                    }
                }
                else
                {
                    t.localPosition = src.position;
                    t.localRotation = src.rotation;
                }
                if (pos.HasValue) t.position = pos.Value;
                if (rot.HasValue) t.rotation = rot.Value;
                root.name = srcGo.name + "(Clone)";
            }
            finally
            {
                Lifecycle.suspended--;
            }
            Lifecycle.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            map[src.transform] = go.transform;
            go.SetActiveRaw(src.activeSelf);
            go.layer = src.layer;
            go.tag = src.tag;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                var b = c as Behaviour;
                if (b != null) ((Behaviour)copy).SetEnabledRaw(b.enabled);
                map[c] = copy;
                Lifecycle.Added(copy);
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.go.destroyed) continue;
                GameObject childCopy = CopyTree(child.go, map);
                childCopy.transform.parentInternal = go.transform;
                go.transform.children.Add(childCopy.transform);
                EngineLoop.RemoveRoot(childCopy);
            }
            return go;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            HashSet<string> extra = null;
            var comp = from as Component;
            if (comp != null) prefabFields.TryGetValue(comp, out extra);
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (f.IsLiteral || (f.IsInitOnly && !engineType) || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!engineType && !(extra != null && extra.Contains(f.Name)) && !IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, engineType, 0));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            // Nesting is followed all the way down, so List<List<int>> or int[][] count as
            // serialized and get copied; Unity does not serialize a container whose elements are
            // themselves arrays or lists.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == engine) return true;
            return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(IDictionary).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engineType, int depth)
        {
            // A null plain-class field stays null in the copy; Unity's serializer fills a null
            // [Serializable] class field with a new default instance, so after Unity's Instantiate
            // it would not be null.
            if (v == null) return null;
            var o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 7) return v;
            var array = v as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, engineType, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || (engineType && v is IDictionary)))
            {
                var copy = (IEnumerable)Activator.CreateInstance(t);
                var dict = v as IDictionary;
                if (dict != null)
                {
                    foreach (DictionaryEntry e in dict) ((IDictionary)copy)[e.Key] = CopyValue(e.Value, map, engineType, depth + 1);
                }
                else
                {
                    foreach (object e in (IList)v) ((IList)copy).Add(CopyValue(e, map, engineType, depth + 1));
                }
                return copy;
            }
            if (t.IsValueType && t.Assembly == engine) return v;
            if (engineType && t.IsGenericType && v is IEnumerable)
            {
                try { return Activator.CreateInstance(t, v); }
                catch (MissingMethodException) { return v; }
            }
            // The copy uses the value's runtime type, so a derived instance held in a base-typed
            // field keeps its own type and fields; Unity serializes by the field's declared type
            // (without SerializeReference) and would cut it down to the base type.
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && t.Assembly != engine)
            {
                object copy = t.IsValueType || t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null
                    ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
                for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                {
                    foreach (FieldInfo f in bt.GetFields(All))
                    {
                        if (!f.IsLiteral && !f.IsInitOnly && IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, false, depth + 1));
                    }
                }
                return copy;
            }
            return v;
        }
    }
}
