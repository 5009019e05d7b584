// Stand-in for the Unity engine: Input (mouse and touches), driven by the host instead of a device.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly bool[] s_Pressed = new bool[3];
        static readonly bool[] s_DownPending = new bool[3], s_Down = new bool[3];

        /// <summary>Mouse position in screen pixels; settable by the host.</summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>Active touches; empty unless the host sets them.</summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        /// <summary>Host-facing: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_Pressed[button] == pressed) return;
            s_Pressed[button] = pressed;
            if (pressed) s_DownPending[button] = true;
        }

        public static bool GetMouseButton(int button) { return s_Pressed[button]; }
        /// <summary>True during the first frame step after the button was pressed.</summary>
        public static bool GetMouseButtonDown(int button) { return s_Down[button]; }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { s_Down[i] = s_DownPending[i]; s_DownPending[i] = false; }
        }
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) s_Down[i] = false;
        }
    }
}
