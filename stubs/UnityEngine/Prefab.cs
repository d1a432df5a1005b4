// Stand-in for Unity's prefab assets: a prefab is a JSON file under Resources (see DESIGN.md "Prefabs"), read into
// an inactive template hierarchy kept out of the scene; Instantiate makes live copies of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Prefabs
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Load(string file, string resourcePath)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(System.IO.File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                Debug.LogError("Prefab " + resourcePath + " is not valid JSON: " + e.Message);
                return null;
            }
            using (doc)
            {
                var pending = new List<KeyValuePair<Component, JsonElement>>();
                GameObject root;
                Lifecycle.suspended++;
                try
                {
                    root = Build(doc.RootElement, null, pending);
                    if (root.name == null) root.name = resourcePath.Substring(resourcePath.LastIndexOf('/') + 1);
                    root.MarkTemplate();
                    foreach (KeyValuePair<Component, JsonElement> p in pending) SetFields(p.Key, p.Value, root);
                }
                finally
                {
                    Lifecycle.suspended--;
                }
                return root;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> pending)
        {
            var go = new GameObject(Str(e, "name"));
            if (parent != null) go.transform.SetParent(parent, false);
            JsonElement v;
            if (e.TryGetProperty("active", out v)) go.SetActiveRaw(v.GetBoolean());
            if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), go);
            if (e.TryGetProperty("layer", out v)) go.layer = LayerMask.NameToLayer(v.GetString());
            if (e.TryGetProperty("components", out v))
            {
                foreach (JsonElement c in v.EnumerateArray())
                {
                    string typeName = Str(c, "type");
                    Type t = FindType(typeName);
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogWarning("Prefab component type not found: " + typeName);
                        continue;
                    }
                    Component comp = t == typeof(Transform) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
                    pending.Add(new KeyValuePair<Component, JsonElement>(comp, c));
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                foreach (JsonElement child in v.EnumerateArray()) Build(child, go.transform, pending);
            }
            return go;
        }

        static string Str(JsonElement e, string key)
        {
            JsonElement v;
            return e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            t = Search(name);
            if (t == null)
            {
                LoadReferenced();
                t = Search(name);
            }
            if (t != null) types[name] = t;
            return t;
        }

        static Type Search(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            return assemblies.Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null)
                ?? assemblies.SelectMany(SafeTypes).FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x))
                ?? assemblies.SelectMany(SafeTypes).FirstOrDefault(x => x.Name == name);
        }

        // .NET loads an assembly when first used: load every one the loaded ones refer to, so their types are seen.
        static void LoadReferenced()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.FullName));
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                foreach (AssemblyName name in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (!seen.Add(name.FullName)) continue;
                    try { queue.Enqueue(Assembly.Load(name)); }
                    catch (System.IO.IOException) { }
                    catch (BadImageFormatException) { }
                }
            }
        }

        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); }
        }

        static void SetFields(object target, JsonElement e, GameObject root)
        {
            var comp = target as Component;
            HashSet<string> names = null;
            if (comp != null && !Cloner.prefabFields.TryGetValue(comp, out names)) Cloner.prefabFields[comp] = names = new HashSet<string>();
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "type") continue;
                if (p.Name == "enabled" && target is Behaviour)
                {
                    ((Behaviour)target).SetEnabledRaw(p.Value.GetBoolean());
                    continue;
                }
                FieldInfo f = FindField(target.GetType(), p.Name);
                if (f != null)
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType, root));
                    if (names != null) names.Add(f.Name);
                    continue;
                }
                PropertyInfo prop = target.GetType().GetProperty(p.Name, Members);
                if (prop != null && prop.CanWrite) prop.SetValue(target, Convert(p.Value, prop.PropertyType, root));
                else Debug.LogWarning("Prefab field not found: " + target.GetType().Name + "." + p.Name);
            }
        }

        static FieldInfo FindField(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        static float FloatAt(JsonElement a, int i) { return a.GetArrayLength() > i ? a[i].GetSingle() : 0f; }

        static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, v.GetInt64());
                return Enum.Parse(t, v.GetString().Replace('|', ','), true);
            }
            if (t.IsPrimitive)
            {
                if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
                string raw = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                return System.Convert.ChangeType(double.Parse(raw, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            if (v.ValueKind == JsonValueKind.Array && t.IsValueType && t.Assembly == typeof(Object).Assembly)
            {
                if (t == typeof(Vector3)) return new Vector3(FloatAt(v, 0), FloatAt(v, 1), FloatAt(v, 2));
                if (t == typeof(Color)) return new Color(FloatAt(v, 0), FloatAt(v, 1), FloatAt(v, 2), v.GetArrayLength() > 3 ? FloatAt(v, 3) : 1f);
            }
            if (typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, root);
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in v.EnumerateArray()) a.SetValue(Convert(x, et, root), i++);
                return a;
            }
            if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (JsonElement x in v.EnumerateArray()) list.Add(Convert(x, et, root));
                return list;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object o = Activator.CreateInstance(t, true);
                SetFields(o, v, root);
                return o;
            }
            throw new FormatException("Prefab value " + v.GetRawText() + " does not fit " + t.Name);
        }

        // A reference to another object of the prefab, by its path from the root ("" or "." is the root);
        // an asset type that no such object answers is loaded from Resources by that path.
        static Object Reference(string path, Type t, GameObject root)
        {
            Transform found = string.IsNullOrEmpty(path) || path == "." ? root.transform : root.transform.Find(path);
            if (found != null)
            {
                if (t == typeof(GameObject) || t == typeof(Object)) return found.gameObject;
                if (typeof(Component).IsAssignableFrom(t)) return found.GetComponent(t);
            }
            if (typeof(Component).IsAssignableFrom(t) || (t == typeof(GameObject) && found == null && Resources.FindFile(path, new[] { ".prefab" }) == null))
            {
                Debug.LogWarning("Prefab reference not found: " + path + " (" + t.Name + ") in " + root.name);
                return null;
            }
            return Resources.Load(path, t);
        }
    }
}
