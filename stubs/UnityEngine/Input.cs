// Stand-in for Unity's Input and KeyCode (headless, for this project): the host sets the state between frames;
// GetKeyDown and GetMouseButtonDown/Up are true only on the frame the state changed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysLast = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static readonly bool[] s_buttons = new bool[3];
        static readonly bool[] s_buttonsLast = new bool[3];
        static readonly bool[] s_buttonsDown = new bool[3];
        static readonly bool[] s_buttonsUp = new bool[3];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return s_buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return s_buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_buttonsUp[button]; }

        // Host-facing setters.
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetMouseButton(int button, bool down) { s_buttons[button] = down; }
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_keys.Add(key);
            else s_keys.Remove(key);
        }

        internal static void BeginFrame()
        {
            s_keysDown.Clear();
            foreach (KeyCode k in s_keys) if (!s_keysLast.Contains(k)) s_keysDown.Add(k);
            s_keysLast.Clear();
            s_keysLast.UnionWith(s_keys);
            for (int i = 0; i < s_buttons.Length; i++)
            {
                s_buttonsDown[i] = s_buttons[i] && !s_buttonsLast[i];
                s_buttonsUp[i] = !s_buttons[i] && s_buttonsLast[i];
                s_buttonsLast[i] = s_buttons[i];
            }
        }

        internal static void Reset()
        {
            s_keys.Clear();
            s_keysLast.Clear();
            for (int i = 0; i < s_buttons.Length; i++) s_buttons[i] = s_buttonsLast[i] = false;
            BeginFrame();
            mousePosition = Vector3.zero;
        }
    }
}
