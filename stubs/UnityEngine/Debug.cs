// Stand-in of the Unity engine, not the engine itself: time, logs, gizmos and the profiler. What
// is drawn is recorded in Engine.Drawn, and the samples begun in Engine.ProfilerSamples.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FixedDeltaTime = 0.02f;
        internal static float FrameTime;
        internal static float FixedTime;
        internal static bool InFixedStep;

        // Inside FixedUpdate, time reads the fixed step's time.
        public static float time => InFixedStep ? FixedTime : FrameTime;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            FrameTime = FixedTime = deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine($"{message} ({context})");
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogWarning(object message, Object context) => Console.WriteLine($"Warning: {message} ({context})");
        public static void LogError(object message, Object context) => Console.WriteLine($"Error: {message} ({context})");

        /// <summary>
        /// The duration is ignored and the line is only recorded, while Unity keeps the line on
        /// screen for duration seconds.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) =>
            Drawing.Add("DebugLine", start, end, color);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) => Drawing.Add("Line", from, to, color);
        public static void DrawRay(Vector3 from, Vector3 direction) => Drawing.Add("Ray", from, from + direction, color);
        public static void DrawSphere(Vector3 center, float radius) => Drawing.Add("Sphere", center, center, color, radius);
        public static void DrawWireSphere(Vector3 center, float radius) => Drawing.Add("WireSphere", center, center, color, radius);
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    /// <summary>
    /// Marks a method that the inspector's context menu runs; Engine.RunCommand plays that menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) => MenuItem = itemName;
        public string MenuItem { get; }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name) => UnityEngine.Engine.ProfilerSamples.Add(name);
        /// <summary>
        /// This does nothing here, while Unity ends the sample most recently begun.
        /// </summary>
        public static void EndSample() { }
    }
}

namespace UnityEditor
{
    using UnityEngine;

    public static class Handles
    {
        public static void Label(Vector3 position, string text, GUIStyle style) =>
            Drawing.Add("Label", position, position, style.normal.textColor, 0, text);
    }
}
