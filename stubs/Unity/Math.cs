// Stand-in for the Unity engine's maths types: Vector2, Vector3, Vector2Int, Color, Color32, Rect, Mathf and Random.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 down => new Vector2(0f, -1f);
        public static Vector2 left => new Vector2(-1f, 0f);
        public static Vector2 right => new Vector2(1f, 0f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            var d = target - current;
            var dist = d.magnitude;
            if (dist <= maxDistanceDelta || dist == 0f) return target;
            return current + d / dist * maxDistanceDelta;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        /// <summary>
        /// The stub defines no == or != for Vector2 or Vector3, while Unity defines both with a
        /// small tolerance. Equals here compares exactly, as Unity's does.
        /// </summary>
        public bool Equals(Vector2 o) => x.Equals(o.x) && y.Equals(o.y);
        public override bool Equals(object o) => o is Vector2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = target - current;
            var dist = d.magnitude;
            if (dist <= maxDistanceDelta || dist == 0f) return target;
            return current + d / dist * maxDistanceDelta;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public bool Equals(Vector3 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z);
        public override bool Equals(object o) => o is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    [Serializable]
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        [SerializeField] private int m_X;
        [SerializeField] private int m_Y;

        public Vector2Int(int x, int y) { m_X = x; m_Y = y; }
        public int x { get => m_X; set => m_X = value; }
        public int y { get => m_Y; set => m_Y = value; }

        public bool Equals(Vector2Int o) => m_X == o.m_X && m_Y == o.m_Y;
        public override bool Equals(object o) => o is Vector2Int v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(m_X, m_Y);
        public override string ToString() => $"({m_X}, {m_Y})";
    }

    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);

        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        private static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    [Serializable]
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
    }

    /// <summary>Pure functions only, so it is safe on any thread.</summary>
    public static class Mathf
    {
        public const float Epsilon = float.Epsilon;

        public static int Abs(int v) => Math.Abs(v);
        public static float Abs(float v) => Math.Abs(v);
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static int Min(int a, int b) => a < b ? a : b;
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        /// <summary>
        /// When target or current is NaN, Math.Sign throws ArithmeticException, so this stub throws
        /// where Unity's Mathf.Sign would give -1 and carry on. When both values are equal and
        /// maxDelta is negative, the stub returns current, while Unity's Sign gives 1 and moves by
        /// maxDelta.
        /// </summary>
        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
    }

    /// <summary>Unity's global random generator (main thread). Reseed with InitState for repeatable runs.</summary>
    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>
        /// The generator is System.Random, so a seed gives a different sequence here than the same
        /// seed gives in Unity. Seeded runs repeat only against this stub.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);
        internal static void ResetState() => rng = new System.Random();

        /// <summary>Returns a value in [minInclusive, maxExclusive); minInclusive when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive)
            : maxExclusive < minInclusive ? rng.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;

        /// <summary>Returns a value in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
    }
}
