// Stand-in for UnityEngine.SceneManagement (Unity engine) and UnityEngine.AsyncOperation, written for this project.
// Scenes are built by code the host registers by name; objects created while a scene builds go to it and
// get their Awake/OnEnable once the build has finished, as loaded scene objects do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal SceneManagement.LoadSceneMode mode;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int lastHandle;
        internal readonly int handle = ++lastHandle;
        internal string name;
        internal bool building, loaded, unloaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        public bool isLoaded => data != null && data.loaded && !data.unloaded;
        public bool IsValid() => data != null && !data.unloaded;
        public GameObject[] GetRootGameObjects() => data == null ? Array.Empty<GameObject>() : data.roots.ToArray();

        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly Stack<SceneData> building = new Stack<SceneData>();
        static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        static SceneData active, persistent, untitled;

        // Host side: the code that builds the scene of that name.
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in loaded) if (s.name == name) return new Scene(s);
            return default;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return;
            // Builds the scene before returning; Unity's LoadScene does not load at once but in
            // the next frame.
            Build(sceneName, mode);
        }

        // Progress rises to 0.9 over two frames, waits there while allowSceneActivation is false, then the
        // scene is built and isDone; loads activate in the order they were asked for.
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation { sceneName = sceneName, mode = mode };
            pending.Add(op);
            return op;
        }

        // The scene's objects are destroyed at once (OnDisable, OnDestroy).
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            // Unity finishes an unload over later frames, so its returned operation is not yet
            // done; here the objects are gone and isDone is true on return.
            Unload(scene.data);
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }

        static bool Known(string name)
        {
            if (name != null && builders.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return false;
        }

        static void Unload(SceneData s)
        {
            foreach (var g in s.roots.ToArray()) Engine.DestroyNow(g);
            s.roots.Clear();
            s.unloaded = true;
            s.loaded = false;
            loaded.Remove(s);
            if (active == s) active = loaded.Count > 0 ? loaded[0] : null;
        }

        static SceneData Build(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToArray()) Unload(s);
            if (untitled != null && !untitled.unloaded && untitled.roots.Count == 0) Unload(untitled);
            var scene = new SceneData { name = name, building = true };
            loaded.Add(scene);
            if (active == null || active == untitled || mode == LoadSceneMode.Single) active = scene;
            building.Push(scene);
            try { builders[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                building.Pop();
                scene.building = false;
            }
            scene.loaded = true;
            foreach (var root in scene.roots.ToArray()) Engine.RefreshTree(root);
            return scene;
        }

        internal static void Step()
        {
            bool blocked = false;
            foreach (var op in pending.ToArray())
            {
                if (op.progress < 0.9f)
                {
                    op.progress = Math.Min(0.9f, op.progress + 0.45f);
                    continue;
                }
                if (blocked || !op.allowSceneActivation) { blocked = true; continue; }
                pending.Remove(op);
                Build(op.sceneName, op.mode);
                op.Finish();
            }
        }

        // Where a new GameObject goes: the scene being built, else the active scene, else a default one.
        internal static SceneData HomeForNew()
        {
            if (building.Count > 0) return building.Peek();
            if (active != null) return active;
            untitled = new SceneData { name = "Untitled", loaded = true };
            loaded.Add(untitled);
            return active = untitled;
        }

        internal static SceneData Persistent
        {
            get
            {
                if (persistent == null) persistent = new SceneData { name = "DontDestroyOnLoad", loaded = true };
                return persistent;
            }
        }

        internal static void ResetAll()
        {
            builders.Clear();
            loaded.Clear();
            building.Clear();
            pending.Clear();
            active = persistent = untitled = null;
        }
    }
}
