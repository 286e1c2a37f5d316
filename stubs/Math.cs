// Stand-in for the Unity engine's math and value types (not Unity's code).
using System;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        internal float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new Vector2(0f, 0f);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Degrees; turns about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion Turn(float degrees, float ax, float ay, float az)
            {
                float half = degrees * MathF.PI / 360f;
                return new Quaternion(ax * MathF.Sin(half), ay * MathF.Sin(half), az * MathF.Sin(half), MathF.Cos(half));
            }
            return Turn(y, 0, 1, 0) * Turn(x, 1, 0, 0) * Turn(z, 0, 0, 1);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        // Equal when they turn alike (q and -q are the same turn).
        public static bool operator ==(Quaternion a, Quaternion b) => MathF.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 1f - 1e-6f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
        public override bool Equals(object other) => other is Quaternion q && this == q;
        public override int GetHashCode() => 0;
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        // + 0f shows -0 as 0, as Unity's runtime prints it.
        public static float Ceil(float f) => MathF.Ceiling(f) + 0f;
        public static float Floor(float f) => MathF.Floor(f);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public sealed class Sprite : Object { }
}
