// Stand-in for Unity's Input: keys, mouse, buttons, axes and scroll, all set by the host; Down/Up hold for one frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        class State { public bool held; public int downFrame = -1, upFrame = -1; }

        static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
        static readonly Dictionary<string, State> buttons = new Dictionary<string, State>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        // Keys feeding the virtual buttons besides what the host sets on the button itself.
        static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>
        {
            { "Fire1", new[] { KeyCode.Mouse0 } }, { "Fire2", new[] { KeyCode.Mouse1 } }, { "Fire3", new[] { KeyCode.Mouse2 } },
            { "LeftShift", new[] { KeyCode.LeftShift } },
        };
        static Vector2 scroll;
        static int scrollFrame = -1;
        static Vector3 lastFrameMouse;
        static bool lastFrameMouseSet;

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta => Time.frameCount == scrollFrame ? scroll : Vector2.zero;
        public static bool anyKey => keys.Values.Any(s => s.held) || buttons.Values.Any(s => s.held);
        public static bool anyKeyDown => keys.Values.Any(s => s.downFrame == Time.frameCount) || buttons.Values.Any(s => s.downFrame == Time.frameCount);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Host.endFrameHook += () => { lastFrameMouse = mousePosition; lastFrameMouseSet = true; };
            Host.resetHook += Clear;
        }

        static void Clear()
        {
            keys.Clear(); buttons.Clear(); axes.Clear();
            scroll = Vector2.zero; scrollFrame = -1;
            mousePosition = Vector3.zero; lastFrameMouse = Vector3.zero; lastFrameMouseSet = false;
        }

        // Host side.
        public static void SetKey(KeyCode key, bool down) => Set(Get(keys, key), down);
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetButton(string buttonName, bool down) => Set(Get(buttons, buttonName), down);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void ClearAxis(string axisName) => axes.Remove(axisName);
        public static void SetScroll(Vector2 delta) { scroll = delta; scrollFrame = Time.frameCount + 1; }

        static State Get<T>(Dictionary<T, State> map, T id)
        {
            if (!map.TryGetValue(id, out var s)) map[id] = s = new State();
            return s;
        }
        static void Set(State s, bool down)
        {
            if (s.held == down) return;
            s.held = down;
            if (down) s.downFrame = Time.frameCount + 1; else s.upFrame = Time.frameCount + 1;
        }
        static State Find<T>(Dictionary<T, State> map, T id) => map.TryGetValue(id, out var s) ? s : null;

        // Game side.
        public static bool GetKey(KeyCode key) => Find(keys, key)?.held ?? false;
        public static bool GetKeyDown(KeyCode key) => Find(keys, key)?.downFrame == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => Find(keys, key)?.upFrame == Time.frameCount;
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        static KeyCode[] KeysOf(string buttonName) => buttonKeys.TryGetValue(buttonName, out var k) ? k : Array.Empty<KeyCode>();
        /// <summary>
        /// A button the host never set, and that has no entry in buttonKeys, gives false here, and
        /// so do GetButtonDown and GetButtonUp. Unity throws ArgumentException for a button that is
        /// not set up in its Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => (Find(buttons, buttonName)?.held ?? false) || KeysOf(buttonName).Any(GetKey);
        public static bool GetButtonDown(string buttonName) => Find(buttons, buttonName)?.downFrame == Time.frameCount || KeysOf(buttonName).Any(GetKeyDown);
        public static bool GetButtonUp(string buttonName) => Find(buttons, buttonName)?.upFrame == Time.frameCount || KeysOf(buttonName).Any(GetKeyUp);

        /// <summary>
        /// An axis the host never set gives 0 here unless it is one of the three mouse axes, so
        /// "Horizontal" and "Vertical" ignore the arrow keys and WASD. Unity reads axes from its
        /// Input Manager and throws ArgumentException for an axis that is not set up there.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out float v)) return v;
            Vector3 move = lastFrameMouseSet ? mousePosition - lastFrameMouse : Vector3.zero;
            switch (axisName)
            {
                case "Mouse X": return move.x * 0.1f;
                case "Mouse Y": return move.y * 0.1f;
                case "Mouse ScrollWheel": return mouseScrollDelta.y * 0.1f;
                default: return 0f;
            }
        }
        /// <summary>
        /// This returns exactly what GetAxis returns. In Unity, GetAxisRaw skips the smoothing that
        /// GetAxis applies to key and joystick axes.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left cmd": return KeyCode.LeftCommand;
                case "right cmd": return KeyCode.RightCommand;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
            }
            if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode key) && !n.All(char.IsDigit)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
