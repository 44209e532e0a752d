// Stand-in for UnityEngine.Input and KeyCode (Unity engine, not available here): the host presses keys for one
// frame (Engine.PressKeys); GetKeyDown and GetKey are true during that frame. A key the host holds (Engine.HoldKeys)
// is down for GetKey until it is let go. The mouse position is where the EventSystem's pointer is.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Escape = 27,
        Space = 32,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4,
        A = 97,
        D = 100, E,
        I = 105,
        M = 109, N,
        P = 112, Q,
        S = 115,
        V = 118,
        Y = 121, Z,
        Delete = 127,
        F1 = 282,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _queued = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool anyKeyDown
        {
            get { return _down.Count > 0; }
        }

        public static bool GetKey(KeyCode key)
        {
            return _down.Contains(key) || _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        internal static void Press(KeyCode[] keys)
        {
            _queued.UnionWith(keys);
        }

        internal static void Hold(KeyCode[] keys)
        {
            _held.Clear();
            _held.UnionWith(keys);
        }

        internal static void BeginFrame()
        {
            _down.Clear();
            _down.UnionWith(_queued);
            _queued.Clear();
        }

        internal static void EndFrame()
        {
            _down.Clear();
        }

        internal static void Reset()
        {
            _queued.Clear();
            _down.Clear();
            _held.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
