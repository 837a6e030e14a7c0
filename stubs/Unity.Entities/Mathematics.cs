// Stand-in of Unity.Mathematics, not the package itself: the vector types, quaternion and math
// functions that the navigation calls, as plain math.
using System;

namespace Unity.Mathematics
{
    public struct float2
    {
        public float x, y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator -(float2 a, float2 b) => new float2(a.x - b.x, a.y - b.y);
        public static float2 operator -(float2 a, float b) => new float2(a.x - b, a.y - b);
        public static float2 operator +(float2 a, float b) => new float2(a.x + b, a.y + b);
        public static float2 operator -(float2 a) => new float2(-a.x, -a.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);
        public static float2 operator /(float2 a, float2 b) => new float2(a.x / b.x, a.y / b.y);
        public static explicit operator int2(float2 v) => new int2((int)v.x, (int)v.y);
        public override string ToString() => $"float2({x:F2}, {y:F2})";
    }

    public struct float3
    {
        public float x, y, z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float3(float2 xy, float z) : this(xy.x, xy.y, z)
        {
        }

        public static float3 zero => default;

        public float2 xy => new float2(x, y);
        public float2 xz => new float2(x, z);

        public static implicit operator float3(float v) => new float3(v, v, v);
        public static explicit operator int3(float3 v) => new int3((int)v.x, (int)v.y, (int)v.z);

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator /(float3 a, float3 b) => new float3(a.x / b.x, a.y / b.y, a.z / b.z);
        /// <summary>
        /// Prints two decimals, as float2 and quaternion do here. The package prints each component
        /// in full with an f suffix.
        /// </summary>
        public override string ToString() => $"float3({x:F2}, {y:F2}, {z:F2})";
    }

    public struct int2
    {
        public int x, y;

        public int2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static int2 operator +(int2 a, int b) => new int2(a.x + b, a.y + b);
    }

    public struct int3 : IEquatable<int3>
    {
        public int x, y, z;

        public int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static int3 operator +(int3 a, int b) => new int3(a.x + b, a.y + b, a.z + b);
        public bool Equals(int3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object other) => other is int3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    public struct quaternion
    {
        public float x, y, z, w;

        public quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static readonly quaternion identity = new quaternion(0, 0, 0, 1);

        public static quaternion RotateY(float angle) => new quaternion(0, math.sin(angle / 2), 0, math.cos(angle / 2));
        public static quaternion RotateZ(float angle) => new quaternion(0, 0, math.sin(angle / 2), math.cos(angle / 2));
        public override string ToString() => $"quaternion({x:F2}, {y:F2}, {z:F2}, {w:F2})";
    }

    public static class math
    {
        public static float sin(float x) => MathF.Sin(x);
        public static float cos(float x) => MathF.Cos(x);
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static float abs(float x) => Math.Abs(x);
        public static float atan2(float y, float x) => MathF.Atan2(y, x);
        public static float radians(float degrees) => degrees * MathF.PI / 180f;
        public static float saturate(float x) => Math.Clamp(x, 0f, 1f);
        public static float lerp(float a, float b, float t) => a + (b - a) * t;
        public static float3 lerp(float3 a, float3 b, float t) => a + (b - a) * t;
        public static float round(float x) => MathF.Round(x, MidpointRounding.ToEven);
        public static float2 round(float2 v) => new float2(round(v.x), round(v.y));
        public static float3 round(float3 v) => new float3(round(v.x), round(v.y), round(v.z));
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float lengthsq(float2 v) => v.x * v.x + v.y * v.y;
        public static float lengthsq(float3 v) => dot(v, v);
        public static float length(float2 v) => sqrt(lengthsq(v));
        public static float length(float3 v) => sqrt(lengthsq(v));
        public static float distancesq(float3 a, float3 b) => lengthsq(a - b);
        public static float3 normalizesafe(float3 v) => lengthsq(v) > 1e-36f ? v * (1 / length(v)) : float3.zero;

        public static float3 mul(quaternion q, float3 v)
        {
            var u = new float3(q.x, q.y, q.z);
            var t = cross(u, v) * 2;
            return v + t * q.w + cross(u, t);
        }

        private static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        /// <summary>Turns from q1 toward q2 by the fraction t along the shorter arc.</summary>
        public static quaternion slerp(quaternion q1, quaternion q2, float t)
        {
            float cosAngle = q1.x * q2.x + q1.y * q2.y + q1.z * q2.z + q1.w * q2.w;
            if (cosAngle < 0)
            {
                cosAngle = -cosAngle;
                q2 = new quaternion(-q2.x, -q2.y, -q2.z, -q2.w);
            }
            float a = 1 - t, b = t;
            if (cosAngle < 0.9995f)
            {
                float angle = MathF.Acos(cosAngle), sinAngle = MathF.Sin(angle);
                a = MathF.Sin((1 - t) * angle) / sinAngle;
                b = MathF.Sin(t * angle) / sinAngle;
            }
            var q = new quaternion(a * q1.x + b * q2.x, a * q1.y + b * q2.y, a * q1.z + b * q2.z, a * q1.w + b * q2.w);
            float length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }
    }

    /// <summary>
    /// A seeded random number generator; a zero seed is refused, as in the package.
    /// </summary>
    public struct Random
    {
        private uint _state;

        public Random(uint seed)
        {
            if (seed == 0) throw new ArgumentException("seed must be non-zero");
            _state = seed;
        }

        private uint NextState()
        {
            _state ^= _state << 13;
            _state ^= _state >> 17;
            _state ^= _state << 5;
            return _state;
        }

        public float2 NextFloat2Direction()
        {
            float angle = (NextState() >> 8) * (1f / (1 << 24)) * 2 * MathF.PI;
            return new float2(MathF.Cos(angle), MathF.Sin(angle));
        }
    }
}
