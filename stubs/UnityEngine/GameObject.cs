// Stand-in for UnityEngine.GameObject: components, activation, tags, layers, lookup by name and tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroy;
        internal bool isTemplate;
        bool selfActive = true;
        Transform tr;

        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            this.components.Add(tr);
            EngineLoop.AddRoot(this);
            foreach (Type t in components) AddComponent(t);
        }

        // A template (prefab asset): kept out of the scene, never awakened.
        internal void MarkTemplate()
        {
            isTemplate = true;
            EngineLoop.RemoveRoot(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isTemplate) return false;
                for (Transform t = tr; t != null; t = t.parentInternal)
                {
                    if (!t.go.selfActive || t.go.isTemplate) return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Always the active scene; in Unity this is the scene the object belongs to, which can
        /// differ when several scenes are loaded.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        [Obsolete("GameObject.active is obsolete. Use SetActive, activeSelf or activeInHierarchy.")]
        public bool active { get { return activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.HierarchyActiveChanged(this, now);
        }

        internal void SetActiveRaw(bool value) { selfActive = value; }



        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.type) == null) AddComponent(req.type);
            }
            Lifecycle.Added(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectChildren(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void CollectChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.selfActive) return;
            list.AddRange(go.GetComponents(type));
            foreach (Transform child in go.tr.children.ToArray()) CollectChildren(child.go, type, includeInactive, list);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        /// <summary>
        /// Every ancestor is checked, active or not; Unity's GetComponentInParent without
        /// includeInactive returns only components on active GameObjects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = tr; t != null; t = t.parentInternal)
            {
                Component c = t.go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && Messages.Call(mb, methodName, value, true)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        /// <summary>
        /// Each object is sent the message with DontRequireReceiver, so RequireReceiver never logs
        /// an error here; Unity logs one when no component in the hierarchy takes the message.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in tr.children.ToArray()) child.go.BroadcastMessage(methodName, parameter, options);
        }

        // An unwritten scene's object: a name nobody made answers a blank placeholder kept in the scene.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            string[] parts = path.Split('/');
            foreach (GameObject go in EngineLoop.AllObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (parts.Length == 1 ? go.name == path : (go.tr.parentInternal == null && go.name == parts[0]))
                {
                    if (parts.Length == 1) return go;
                    Transform t = go.tr.Find(path.Substring(parts[0].Length + 1));
                    if (t != null) return t.gameObject;
                }
            }
            // Where Unity would return null, a new chain of objects is made, one per path part,
            // and the last of them is returned.
            GameObject placeholder = new GameObject(parts[0]);
            if (parts.Length > 1)
            {
                Transform t = placeholder.transform;
                for (int i = 1; i < parts.Length; i++)
                {
                    Transform c = new GameObject(parts[i]).transform;
                    c.SetParent(t, false);
                    t = c;
                }
                return t.gameObject;
            }
            return placeholder;
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that was never defined just gives an empty array here; Unity throws a
        /// UnityException for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.AllObjects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal override void DestroyNow() { Lifecycle.DestroyGameObject(this); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
