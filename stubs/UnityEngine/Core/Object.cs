// Stand-in for UnityEngine.Object and ScriptableObject (Unity engine), written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        static int lastId;
        int id = ++lastId;
        string objName = "";
        internal bool destroyed, dying;

        public virtual string name { get => objName; set => objName = value ?? ""; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override string ToString() => (destroyed ? "null" : name) + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Plain assets (materials, textures, clips...) are copied member by member under a new id.
        internal virtual Object CloneAsset()
        {
            var c = (Object)MemberwiseClone();
            c.id = ++lastId;
            return c;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            Engine.pendingDestroys.Add((obj, Time.timeAsDouble + Math.Max(0f, t)));
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!go || !go.IsLive) return;
            go = go.transform.root.gameObject;
            go.home.roots.Remove(go);
            Engine.MoveHome(go, false, SceneManagement.SceneManager.Persistent);
            go.home.roots.Add(go);
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Clone(original, parent, false, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, position, rotation);

        // Live objects only (scene objects, never prefabs built by the host); components and GameObjects.
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var list = new List<T>();
            bool all = findObjectsInactive == FindObjectsInactive.Include;
            // When T is Object itself, this branch lists only GameObjects, while Unity's
            // FindObjectsByType for Object also returns components.
            if (typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                foreach (var go in Engine.objects)
                    if (go.IsLive && (all || go.activeInHierarchy) && go is T t) list.Add(t);
            }
            else
            {
                foreach (var c in Engine.components)
                    if (c is T t && !c.destroyed && c.gameObject.IsLive && (all || c.gameObject.activeInHierarchy)) list.Add(t);
            }
            if (sortMode == FindObjectsSortMode.InstanceID) list.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
            return list.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        // Assets get no messages: host-built assets and their copies only hold data.
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.New(type);
            so.name = "";
            Cloner.Normalize(so);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
