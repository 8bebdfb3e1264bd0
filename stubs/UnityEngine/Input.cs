// Stand-in for UnityEngine.Input and KeyCode, fed by the host through UnityEngine.Host.Device (which also switches the device's network).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        A = 97,
        D = 100,
        E = 101,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        W = 119,
        LeftShift = 304,
        LeftControl = 306
    }

    public static class Input
    {
        internal static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();
        internal static Vector3 mouse;

        static Input()
        {
            Host.PlayerLoop.EndOfFrame += () =>
            {
                System.Array.Clear(down);
                System.Array.Clear(up);
                keysDown.Clear();
            };
            Host.PlayerLoop.Resetting += () =>
            {
                System.Array.Clear(held);
                System.Array.Clear(down);
                System.Array.Clear(up);
                keysDown.Clear();
                keysHeld.Clear();
                mouse = Vector3.zero;
            };
        }

        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        // A pressed key is held during the frame it went down; a held one until it is released.
        public static bool GetKey(KeyCode key) => keysDown.Contains(key) || keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }
}

namespace UnityEngine.Host
{
    public static class Device
    {
        public static Vector3 MousePosition
        {
            get => Input.mouse;
            set => Input.mouse = value;
        }

        public static void SetMouseButton(int button, bool isDown)
        {
            if (Input.held[button] != isDown)
            {
                (isDown ? Input.down : Input.up)[button] = true;
            }
            Input.held[button] = isDown;
        }

        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        // A key held down (it goes down in this frame) until released.
        public static void HoldKey(KeyCode key, bool isDown)
        {
            if (!isDown)
            {
                Input.keysHeld.Remove(key);
            }
            else if (Input.keysHeld.Add(key))
            {
                Input.keysDown.Add(key);
            }
        }

        // The device's network: while off, Application.internetReachability says so and ads and WWW fail.
        public static bool Online
        {
            get => !Application.offline;
            set => Application.offline = !value;
        }
    }
}
