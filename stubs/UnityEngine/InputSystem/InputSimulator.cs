// Stand-in for the Input System's device input (Input System package): the host presses actions by "Map/Action" name.
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine.InputSystem
{
    public static class InputSimulator
    {
        // Values of the actions held now, by "Map/Action".
        internal static readonly Dictionary<string, Vector2> values = new Dictionary<string, Vector2>();
        static readonly Queue<(int kind, string path, Vector2 value)> queue = new Queue<(int, string, Vector2)>();

        /// <summary>
        /// A tap: the value reads as 1 or true, and Deliver raises started, performed and canceled
        /// one after another in the same frame. A real button's press and release arrive in
        /// separate updates.
        /// </summary>
        public static void Perform(string path) => queue.Enqueue((0, path, Vector2.right));
        public static void Hold(string path, Vector2 value) => queue.Enqueue((1, path, value));
        public static void Release(string path) => queue.Enqueue((2, path, Vector2.zero));

        static List<InputAction> Targets(string path)
        {
            var found = new List<InputAction>();
            int slash = path.IndexOf('/');
            string map = path.Substring(0, slash), action = path.Substring(slash + 1);
            foreach (var m in InputActionMap.live.ToArray())
                if (m.name == map && m.FindAction(action) is InputAction a && a.enabled) found.Add(a);
            return found;
        }

        internal static void Deliver()
        {
            while (queue.Count > 0)
            {
                var (kind, path, value) = queue.Dequeue();
                if (kind == 2)
                {
                    if (!values.ContainsKey(path)) continue;
                    var held = Targets(path);
                    values.Remove(path);
                    foreach (var a in held) a.Raise(2, Vector2.zero);
                    continue;
                }
                var targets = Targets(path);
                values[path] = value;
                foreach (var a in targets) if (a.enabled) a.Raise(0, value);
                foreach (var a in targets) if (a.enabled) a.Raise(1, value);
                if (kind == 1) continue;
                values.Remove(path);
                foreach (var a in targets) if (a.enabled) a.Raise(2, Vector2.zero);
            }
        }

        internal static void Clear() { values.Clear(); queue.Clear(); InputActionMap.live.Clear(); }
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void InputStep() => InputSimulator.Deliver();

        // The UI part's static state: action maps, held input and running tweens.
        static partial void ResetStep()
        {
            InputSimulator.Clear();
            DG.Tweening.Tween.active.Clear();
        }
    }
}
