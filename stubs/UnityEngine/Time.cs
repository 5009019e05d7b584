// Stand-in for the Unity engine: Time (game time advanced by Engine.Step) and Screen (settable size).
namespace UnityEngine
{
    public static class Time
    {
        internal static double m_Time;
        public static float time => (float)m_Time;
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
    }
}
