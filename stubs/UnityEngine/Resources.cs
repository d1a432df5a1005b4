// Stand-in for UnityEngine.Resources and TextAsset: reads the Resources folder (text files, prefabs);
// art that is not on disk answers a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".lua" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            string key = type.FullName + ":" + path.ToLowerInvariant();
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset != null) return asset;
            asset = LoadUncached(path, type);
            if (asset != null) cache[key] = asset;
            return asset;
        }

        static Object LoadUncached(string path, Type type)
        {
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsPrefab)
            {
                string file = FindFile(path, new[] { ".prefab" });
                if (file != null)
                {
                    GameObject prefab = Prefabs.Load(file, path);
                    if (type == typeof(Object) || type == typeof(GameObject)) return prefab;
                    return prefab == null ? null : prefab.GetComponent(type);
                }
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = FindFile(path, textExtensions);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            // Unity returns null for a path with no asset; only text, prefab and abstract types
            // get null here, any other type gets a blank object.
            if (type == typeof(Object) || type == typeof(TextAsset) || wantsPrefab || type.IsAbstract) return null;
            // art: a blank stand-in of the asked type
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = path.Substring(path.LastIndexOf('/') + 1);
            return placeholder;
        }

        // Finds Resources/<path><ext>, matching names without regard to case as Unity does.
        internal static string FindFile(string path, string[] extensions)
        {
            string dir = EngineLoop.ResourcesFolder;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string next = Path.Combine(dir, parts[i]);
                if (!Directory.Exists(next))
                {
                    next = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                    if (next == null) return null;
                }
                dir = next;
            }
            if (!Directory.Exists(dir)) return null;
            string last = parts[parts.Length - 1];
            foreach (string ext in extensions)
            {
                string exact = Path.Combine(dir, last + ext);
                if (File.Exists(exact)) return exact;
            }
            foreach (string ext in extensions)
            {
                string found = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), last + ext, StringComparison.OrdinalIgnoreCase));
                if (found != null) return found;
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded at once, before the request is returned, unlike Unity, where it
            // loads in the background and is ready only once the request is done.
            var request = new ResourceRequest { asset = Load(path, type) };
            EngineLoop.Track(request, 1);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded: the cache keeps every loaded asset, unlike Unity, which frees
            // assets no longer referenced.
            var op = new AsyncOperation();
            EngineLoop.Track(op, 1);
            return op;
        }

        internal static void Reset() { cache.Clear(); }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public byte[] bytes { get { return data; } }
        public string text
        {
            get
            {
                int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, start, data.Length - start);
            }
        }
        public override string ToString() { return text; }
    }
}
