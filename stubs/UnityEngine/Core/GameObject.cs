// Stand-in for UnityEngine.GameObject (Unity engine), written for this project.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool active = true, asset, listed;
        internal SceneData home;
        string objTag = "Untagged";
        int objLayer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.prefabScope > 0, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components) : this(name, Engine.prefabScope > 0, components) { }

        internal GameObject(string name, bool asAsset, Type[] components, bool rect = false)
        {
            this.name = name;
            rect |= Array.IndexOf(components, typeof(RectTransform)) >= 0;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            asset = asAsset;
            if (!asset)
            {
                home = SceneManager.HomeForNew();
                home?.roots.Add(this);
                Engine.Track(this);
            }
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // A template in no scene: never gets messages, only copied by Instantiate (and so are its children).
        public static GameObject CreatePrefab(string name, params Type[] components) => new GameObject(name, true, components);
        // Every GameObject created inside build is a prefab template.
        public static void BuildPrefabs(Action build)
        {
            Engine.prefabScope++;
            try { build(); } finally { Engine.prefabScope--; }
        }

        internal bool IsLive => !destroyed && !asset && home != null;
        internal bool Messages => IsLive && !home.building;

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy);
        public Scene scene => new Scene(asset ? null : home);
        /// <summary>
        /// Any int is stored, while Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get => objLayer; set => objLayer = value; }
        /// <summary>
        /// Any string is taken as a tag, and CompareTag with an unknown tag just gives false, while
        /// Unity rejects tags that are not defined in its tag list.
        /// </summary>
        public string tag { get => objTag; set => objTag = value; }
        public bool CompareTag(string tag) => objTag == tag;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) Transform.MakeRect(this);
                return tr;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                Debug.LogWarning("Can't add component '" + type.Name + "' to " + name + " because it already has one");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Cloner.Normalize(c);
            Engine.Refresh(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (!asset) Engine.Track(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in comps) if (!c.destroyed && c is T t) return t;
            return default;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in comps) if (!c.destroyed && c is T t) results.Add(t);
        }

        // Searches skip objects that are not active in the hierarchy unless includeInactive.
        bool ActiveChain => active && (tr.parentTr == null || tr.parentTr.go.ActiveChain);

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (includeInactive || ActiveChain)
            {
                var c = GetComponent<T>();
                if (c != null) return c;
            }
            foreach (var child in tr.children.ToArray())
            {
                var c = child.go.GetComponentInChildren<T>(includeInactive);
                if (c != null) return c;
            }
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(results, includeInactive);
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) return;
            foreach (var c in comps) if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in tr.children.ToArray()) child.go.CollectInChildren(list, includeInactive);
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parentTr)
            {
                if (!includeInactive && !t.go.ActiveChain) continue;
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // Calls the named method on every component of this object (disabled ones too), as Unity's SendMessage.
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        /// <summary>
        /// Components get the message even when this object is inactive, while Unity sends no
        /// messages to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in comps.ToArray())
                if (!c.destroyed) any |= value == null ? c.InvokeMessage(methodName) : c.InvokeMessage(methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Active objects of loaded scenes by name, or by path "A/B" from a root.
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (var go in Engine.objects)
                    if (go.IsLive && go.tr.parentTr == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        var t = go.tr.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (var go in Engine.objects)
                if (go.IsLive && go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
