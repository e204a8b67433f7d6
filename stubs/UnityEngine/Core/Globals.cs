// Stand-in for UnityEngine.Time, Debug, Screen, Cursor, Input and LayerMask (Unity engine), written for this project.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD, fixedTimeD;
        internal static bool inFixed;
        static float dt, udt, scale = 1f;

        public static float time => (float)timeAsDouble;
        public static double timeAsDouble => inFixed ? fixedTimeD : timeD;
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        public static float unscaledTime => (float)unscaledD;
        public static double unscaledTimeAsDouble => unscaledD;
        public static float fixedTime => (float)fixedTimeD;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static int frameCount { get; private set; }

        internal static void Advance(float frameTime)
        {
            frameCount++;
            udt = frameTime;
            dt = frameTime * scale;
            unscaledD += frameTime;
            timeD += dt;
        }

        internal static void ResetAll()
        {
            timeD = unscaledD = fixedTimeD = 0;
            dt = udt = 0f;
            scale = 1f;
            inFixed = false;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        /// <summary>
        /// Warnings and errors print as plain Log lines in this stub, with no level, unlike Unity,
        /// which tags them as warnings and errors.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
        // The exception and its stack, without the reflection frames of message dispatch.
        public static void LogException(Exception exception) =>
            Log(string.Join("\n", Array.FindAll(exception.ToString().Split('\n'), l => !l.TrimStart().StartsWith("at System.Reflection."))));
        /// <summary>
        /// Lines and rays draw nothing in this stub; Unity shows them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 here, whereas Unity reports the real window's
        /// size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] held = new bool[3];
        static readonly int[] downFrame = { -1, -1, -1 }, upFrame = { -1, -1, -1 };

        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => downFrame[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => upFrame[button] == Time.frameCount;

        // Host side: a change is seen as Down/Up during the next frame.
        public static void SetMousePosition(Vector3 position) => mouse = position;
        public static void SetMouseButton(int button, bool down)
        {
            if (held[button] == down) return;
            held[button] = down;
            if (down) downFrame[button] = Time.frameCount + 1;
            else upFrame[button] = Time.frameCount + 1;
        }

        internal static void ResetAll()
        {
            mouse = Vector3.zero;
            for (int i = 0; i < 3; i++) { held[i] = false; downFrame[i] = upFrame[i] = -1; }
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        int mask;

        static LayerMask() => ResetNames();

        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) m |= 1 << l;
            }
            return m;
        }

        // Host side: the project's layer table.
        public static void SetLayerName(int layer, string layerName) => names[layer] = layerName;

        internal static void ResetNames()
        {
            Array.Clear(names);
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }
    }
}
