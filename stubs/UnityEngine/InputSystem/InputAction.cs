// Stand-in for UnityEngine.InputSystem actions, action maps and Mouse (Input System package), written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal Vector2 value;
            public InputAction action { get; internal set; }
            public T ReadValue<T>() where T : struct => InputAction.Convert<T>(value);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;

        internal InputAction(InputActionMap map, string name, InputActionType type) { actionMap = map; this.name = name; this.type = type; }

        internal string path => actionMap.name + "/" + name;
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public T ReadValue<T>() where T : struct => Convert<T>(enabled && InputSimulator.values.TryGetValue(path, out var v) ? v : Vector2.zero);
        public bool IsPressed() => enabled && InputSimulator.values.ContainsKey(path);

        // phase: 0 started, 1 performed, 2 canceled.
        internal void Raise(int phase, Vector2 value)
        {
            var ctx = new CallbackContext { value = value, action = this };
            (phase == 0 ? started : phase == 1 ? performed : canceled)?.Invoke(ctx);
        }

        /// <summary>
        /// Reads the one stored Vector2 as whatever type is asked for: a float is its x, and a bool
        /// is whether it is nonzero. Unity instead throws when the requested type differs from the
        /// bound control's value type.
        /// </summary>
        internal static T Convert<T>(Vector2 v) where T : struct
        {
            object r = typeof(T) == typeof(Vector2) ? v
                : typeof(T) == typeof(float) ? v.x
                : typeof(T) == typeof(bool) ? v != Vector2.zero
                : typeof(T) == typeof(Vector3) ? new Vector3(v.x, v.y, 0f)
                : throw new InvalidOperationException("Cannot read an action value as " + typeof(T).Name);
            return (T)r;
        }
    }

    public class InputActionMap : IDisposable
    {
        internal static readonly List<InputActionMap> live = new List<InputActionMap>();
        readonly List<InputAction> list = new List<InputAction>();

        public string name { get; }
        public IReadOnlyList<InputAction> actions => list;
        public bool enabled => list.Exists(a => a.enabled);

        public InputActionMap(string name) { this.name = name; live.Add(this); }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value)
        {
            var a = new InputAction(this, name, type);
            list.Add(a);
            return a;
        }
        public InputAction FindAction(string actionName) => list.Find(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
        public void Enable() { foreach (var a in list) a.Enable(); }
        public void Disable() { foreach (var a in list) a.Disable(); }
        public void Dispose() { Disable(); live.Remove(this); }
    }

    public class ButtonControl
    {
        readonly int button;
        internal ButtonControl(int button) { this.button = button; }
        public bool isPressed => Input.GetMouseButton(button);
        public bool wasPressedThisFrame => Input.GetMouseButtonDown(button);
        public bool wasReleasedThisFrame => Input.GetMouseButtonUp(button);
    }

    public class Vector2Control
    {
        public Vector2 ReadValue() { Vector3 p = Input.mousePosition; return new Vector2(p.x, p.y); }
    }

    public class Mouse
    {
        /// <summary>
        /// Never null here, unlike the Input System, where Mouse.current is null when no mouse
        /// device exists.
        /// </summary>
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl(0);
        public ButtonControl rightButton { get; } = new ButtonControl(1);
    }
}
