// Stand-in for Unity's value types and static services (math, Time, Input, Debug, Gizmos and the
// attributes), written for this project from what its scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;

        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        /// <summary>
        /// A zero vector gives NaN components in this stub, since it divides by a zero length,
        /// unlike Unity, which sets a vector that short to zero.
        /// </summary>
        public void Normalize()
        {
            float length = MathF.Sqrt(x * x + y * y);
            x /= length;
            y /= length;
        }
    }

    public record struct Vector3(float x, float y, float z);

    public record struct Bounds(Vector3 center);

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color cyan => new Color(0, 1, 1, 1);
    }

    public static class Mathf
    {
        /// <summary>Steps toward the target by at most maxDelta, without overshooting it.</summary>
        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        /// <summary>Eases the clamped t by 3t^2 - 2t^3 between from and to.</summary>
        public static float SmoothStep(float from, float to, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return Lerp(from, to, t * t * (3 - 2 * t));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum KeyCode { Space, W, A, S, D }

    /// <summary>Reads the keys and named buttons that the host says are held in this frame.</summary>
    public static class Input
    {
        internal static HashSet<string> held = new HashSet<string>(), before = held;

        internal static void Hold(string[] names)
        {
            before = held;
            held = new HashSet<string>(names);
        }

        internal static bool Down(string name) => held.Contains(name) && !before.Contains(name);

        /// <summary>
        /// The axis name is ignored here: every axis gives 1 for a held D, -1 for a held A and 0
        /// for both or neither, unlike Unity, which reads the keys set up for that axis.
        /// </summary>
        public static float GetAxisRaw(string axisName) => (held.Contains("D") ? 1 : 0) - (held.Contains("A") ? 1 : 0);

        public static bool GetButton(string buttonName) => held.Contains(buttonName);

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());

        public static bool GetKeyDown(KeyCode key) => Down(key.ToString());

        public static bool GetKeyUp(KeyCode key) => before.Contains(key.ToString()) && !held.Contains(key.ToString());

        public static bool GetMouseButtonDown(int button) => Down("Mouse" + button);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }
}
