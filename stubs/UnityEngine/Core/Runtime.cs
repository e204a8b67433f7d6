// Stand-in for the Unity player loop and message dispatch (Unity engine), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static int prefabScope;
        static bool inEndOfFrame;

        // Other subsystems drop their static state here: ResetStep for input, UI and tweens, ResetPhysicsStep
        // for physics, navigation and animation (a partial method takes one body only).
        static partial void ResetStep();
        static partial void ResetPhysicsStep();

        /// <summary>
        /// The host hands in each frame's length here, where Unity measures it from the real clock.
        /// </summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            SceneManager.Step();
            try { InputStep(); } catch (Exception e) { Debug.LogException(e); }
            try { MouseStep(); } catch (Exception e) { Debug.LogException(e); }
            RunStarts();
            float fdt = Time.fixedDeltaTime;
            // Fixed steps catch up to the scaled clock with no limit per frame, unlike Unity,
            // which caps the time they may cover with Time.maximumDeltaTime.
            while (fdt > 0f && Time.fixedTimeD + fdt <= Time.timeD + 1e-7)
            {
                Time.fixedTimeD += fdt;
                Time.inFixed = true;
                Pass("FixedUpdate");
                try { PhysicsStep(fdt); } catch (Exception e) { Debug.LogException(e); }
                Time.inFixed = false;
            }
            RunStarts();
            Pass("Update");
            CoroutinePass(false);
            try { TweenStep(); } catch (Exception e) { Debug.LogException(e); }
            try { AnimatorStep(); } catch (Exception e) { Debug.LogException(e); }
            try { NavStep(); } catch (Exception e) { Debug.LogException(e); }
            Pass("LateUpdate");
            inEndOfFrame = true;
            CoroutinePass(true);
            inEndOfFrame = false;
            ProcessDestroys();
            Compact();
        }

        // Drops every scene, object, scene builder, static list and the clock, so a test can start again.
        public static void Reset()
        {
            try { ResetStep(); } catch (Exception e) { Debug.LogException(e); }
            try { ResetPhysicsStep(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var g in objects) g.destroyed = true;
            foreach (var c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            prefabScope = 0;
            inEndOfFrame = false;
            SceneManager.ResetAll();
            Time.ResetAll();
            Input.ResetAll();
            LayerMask.ResetNames();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Camera.all.Clear();
            AudioSource.played.Clear();
            RenderTexture.active = null;
        }

        internal static void Track(GameObject g)
        {
            if (g.listed) return;
            g.listed = true;
            objects.Add(g);
        }
        internal static void Track(Component c)
        {
            if (c.listed) return;
            c.listed = true;
            components.Add(c);
        }

        // Re-homes a subtree: into a scene (live, tracked) or out of every scene (a prefab template).
        internal static void MoveHome(GameObject g, bool asset, SceneData home)
        {
            g.asset = asset;
            g.home = asset ? null : home;
            if (!asset)
            {
                Track(g);
                foreach (var c in g.comps) Track(c);
            }
            foreach (var ch in g.tr.children) MoveHome(ch.go, asset, home);
        }

        // Brings one component's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
        internal static void Refresh(Component c)
        {
            var g = c.go;
            if (c.destroyed || c.dying || g == null || !g.Messages) return;
            bool act = g.activeInHierarchy;
            if (act && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                if (c.destroyed || c.dying || !g.Messages) return;
                act = g.activeInHierarchy;
            }
            bool on = act && c.EnabledForMessages;
            if (on && !c.isOn)
            {
                c.isOn = true;
                Send(c, "OnEnable");
            }
            else if (!on && c.isOn)
            {
                c.isOn = false;
                Send(c, "OnDisable");
            }
            if (!act && c is MonoBehaviour)
                foreach (var co in coroutines) if (co.owner == c) co.done = true;
        }

        internal static void RefreshTree(GameObject g)
        {
            if (!g.Messages) return;
            foreach (var c in g.comps.ToArray()) Refresh(c);
            foreach (var ch in g.tr.children.ToArray()) RefreshTree(ch.go);
        }

        sealed class Msg
        {
            public MethodInfo method;
            public int args;
            public bool routine;
        }
        static readonly Dictionary<(Type, string), Msg> messages = new Dictionary<(Type, string), Msg>();

        static Msg Lookup(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var msg)) return msg;
            for (var t = type; t != null && t != typeof(object) && msg == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract)
                    {
                        msg = new Msg { method = m, args = m.GetParameters().Length, routine = m.ReturnType == typeof(IEnumerator) };
                        break;
                    }
            messages[(type, name)] = msg;
            return msg;
        }

        static void Send(Component c, string name) => Invoke(c, name, Array.Empty<object>());

        internal static MethodInfo MessageMethod(Type type, string name) => Lookup(type, name)?.method;

        internal static bool Invoke(object target, string name, object[] args)
        {
            var msg = Lookup(target.GetType(), name);
            if (msg == null) return false;
            object[] a = null;
            if (msg.args > 0)
            {
                a = new object[msg.args];
                Array.Copy(args, a, Math.Min(args.Length, msg.args));
            }
            try
            {
                object r = msg.method.Invoke(target, a);
                if (msg.routine && r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        static void RunStarts()
        {
            foreach (var c in components.ToArray())
                if (c.isOn && !c.started && !c.destroyed && c.go.Messages)
                {
                    c.started = true;
                    Send(c, "Start");
                }
        }

        static void Pass(string name)
        {
            foreach (var c in components.ToArray())
                if (c.isOn && c.started && !c.destroyed && c.go.Messages) Send(c, name);
        }

        static void CoroutinePass(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                var o = co.owner;
                if (o.destroyed || !o.go.IsLive || !o.go.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
                if (ready) Advance(co);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && Time.frameCount >= co.frame;
                case var _ when endOfFrame: return false;
                case WaitForSeconds _: return Time.frameCount > co.frame && Time.timeAsDouble + 1e-6 >= co.until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction y: return Time.frameCount > co.frame && !y.keepWaiting;
                default: return Time.frameCount > co.frame;
            }
        }

        // Runs a coroutine up to its next yield that waits; nested enumerators run in place. As in Unity, a
        // coroutine that yields a nested one finishing at once (or one already done) goes on only next frame.
        internal static void Advance(Coroutine co)
        {
            int pushed = int.MaxValue;
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    bool fresh = co.stack.Count >= pushed;
                    co.stack.Pop();
                    if (fresh && co.stack.Count > 0) { co.wait = null; co.frame = Time.frameCount; return; }
                    continue;
                }
                object y = top.Current;
                co.wait = y;
                co.frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: co.until = Time.timeAsDouble + w.seconds; return;
                    case WaitForEndOfFrame _: if (inEndOfFrame) co.frame++; return;
                    case Coroutine c: if (c.done) co.wait = null; return;
                    case AsyncOperation op: if (op.isDone) continue; return;
                    case CustomYieldInstruction _: return;
                    case IEnumerator e: co.stack.Push(e); pushed = Math.Min(pushed, co.stack.Count); continue;
                    default: return;
                }
            }
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 16 && pendingDestroys.Count > 0; round++)
            {
                var due = new List<Object>();
                double now = Time.timeAsDouble + 1e-7;
                pendingDestroys.RemoveAll(p =>
                {
                    if (p.due > now) return false;
                    due.Add(p.obj);
                    return true;
                });
                if (due.Count == 0) return;
                foreach (var o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed || o.dying) return;
            switch (o)
            {
                case GameObject g: DestroyTree(g); break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead.");
                    break;
                case Component c:
                    c.dying = true;
                    if (c.isOn && c.go.Messages) { c.isOn = false; Send(c, "OnDisable"); }
                    if (c.awoken && c.go.Messages) Send(c, "OnDestroy");
                    c.destroyed = true;
                    c.go.comps.Remove(c);
                    foreach (var co in coroutines) if (co.owner == c) co.done = true;
                    break;
                default: o.destroyed = true; break;
            }
        }

        static void DestroyTree(GameObject g)
        {
            var all = new List<GameObject>();
            Collect(g, all);
            foreach (var x in all) x.dying = true;
            if (g.Messages)
            {
                foreach (var x in all)
                    foreach (var c in x.comps.ToArray())
                        if (c.isOn) { c.isOn = false; Send(c, "OnDisable"); }
                foreach (var x in all)
                    foreach (var c in x.comps.ToArray())
                        if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
            }
            if (g.tr.parentTr != null) g.tr.parentTr.children.Remove(g.tr);
            else g.home?.roots.Remove(g);
            foreach (var x in all)
            {
                x.destroyed = true;
                foreach (var c in x.comps) c.destroyed = true;
            }
            foreach (var co in coroutines) if (co.owner.destroyed) co.done = true;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var ch in g.tr.children) Collect(ch.go, all);
        }

        static void Compact()
        {
            objects.RemoveAll(g =>
            {
                if (!g.destroyed && !g.asset) return false;
                g.listed = false;
                return true;
            });
            components.RemoveAll(c =>
            {
                if (!c.destroyed && !c.go.asset) return false;
                c.listed = false;
                return true;
            });
            coroutines.RemoveAll(c => c.done);
        }
    }
}
