// Stand-in for the game engine: float math, the plane through three points, and colours.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = PI / 180;
        internal const float Rad2Deg = 180 / PI;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;

        public static float Max(params float[] values)
        {
            // An empty array throws here, whereas Unity's Mathf.Max returns 0 for no values.
            var max = values[0];
            foreach (var value in values)
            {
                max = Max(max, value);
            }
            return max;
        }

        public static float Clamp01(float f) => f < 0 ? 0 : f > 1 ? 1 : f;

        /// <summary>Equal within a relative 1e-6, with a floor at the smallest floats.</summary>
        public static bool Approximately(float a, float b) =>
            Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), float.Epsilon * 8);
    }

    public struct Plane
    {
        public Vector3 normal { get; }

        /// <summary>The normal is zero when the points are collinear.</summary>
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            normal = Vector3.Cross(b - a, c - a).normalized;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color cyan => new Color(0, 1, 1);
        public static Color blue => new Color(0, 0, 1);

        public static Color operator *(Color c, float s) => new Color(c.r * s, c.g * s, c.b * s, c.a * s);
    }
}
