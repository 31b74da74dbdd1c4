// Stand-in for Unity's Input: touches, mouse, keys, acceleration and axes, set by the host or a test through its Set* members.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only some of Unity's Touch members; there is no pressure, radius or type here.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly bool[] s_Mouse = new bool[3];

        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        /// <summary>
        /// An axis never set reads 0 here, unlike Unity, which throws for an axis missing from its
        /// input settings.
        /// </summary>
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out var v) ? v : 0f; }

        /// <summary>The touches of the coming frame (the host and the tests set them).</summary>
        public static void SetTouches(params Touch[] touches) { s_Touches.Clear(); s_Touches.AddRange(touches); }
        public static void SetKey(KeyCode key, bool held)
        {
            if (held && s_Held.Add(key)) s_Down.Add(key);
            if (!held && s_Held.Remove(key)) s_Up.Add(key);
        }
        public static void SetMouseButton(int button, bool held) { s_Mouse[button] = held; }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }

        internal static void Reset()
        {
            s_Touches.Clear(); s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
            for (int i = 0; i < s_Mouse.Length; i++) s_Mouse[i] = false;
            mousePosition = Vector3.zero;
            acceleration = new Vector3(0f, 0f, -1f);
        }
    }

    /// <summary>
    /// Only three of Unity's key codes, each with Unity's number.
    /// </summary>
    public enum KeyCode
    {
        Space = 32, RightArrow = 275, LeftArrow = 276
    }
}
