// Stand-in for Unity.Mathematics: the math function library and Random.
#pragma warning disable CS8981
using System;
using System.Runtime.CompilerServices;

namespace Unity.Mathematics
{
    public static partial class math
    {
        public enum RotationOrder : byte { XYZ, XZY, YXZ, YZX, ZXY, ZYX, Default = ZXY }
        public const float PI = 3.14159265358979f;
        public static int max(int a, int b) => a > b ? a : b;
        public static float min(float a, float b) => float.IsNaN(b) || a < b ? a : b;
        public static float max(float a, float b) => float.IsNaN(b) || a > b ? a : b;
        public static float3 min(float3 a, float3 b) => new float3(min(a.x, b.x), min(a.y, b.y), min(a.z, b.z));
        public static float3 max(float3 a, float3 b) => new float3(max(a.x, b.x), max(a.y, b.y), max(a.z, b.z));
        public static float clamp(float v, float a, float b) => max(a, min(b, v));
        public static float3 clamp(float3 v, float3 a, float3 b) => max(a, min(b, v));
        public static float saturate(float v) => clamp(v, 0f, 1f);
        public static float3 saturate(float3 v) => clamp(v, 0f, 1f);
        public static float abs(float v) => MathF.Abs(v);
        public static float round(float v) => MathF.Round(v, MidpointRounding.ToEven);
        public static float3 round(float3 v) => new float3(round(v.x), round(v.y), round(v.z));
        public static float sqrt(float v) => MathF.Sqrt(v);
        public static float rsqrt(float v) => 1f / MathF.Sqrt(v);
        public static float pow(float a, float b) => MathF.Pow(a, b);
        public static float exp2(float v) => MathF.Pow(2f, v);
        public static float sin(float v) => MathF.Sin(v);
        public static float cos(float v) => MathF.Cos(v);
        public static float lerp(float a, float b, float t) => a + t * (b - a);
        public static float3 lerp(float3 a, float3 b, float t) => a + t * (b - a);
        public static uint asuint(float v) => BitConverter.SingleToUInt32Bits(v);
        public static float asfloat(uint v) => BitConverter.UInt32BitsToSingle(v);

        public static float dot(float2 a, float2 b) => a.x * b.x + a.y * b.y;
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float dot(float4 a, float4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float length(float v) => MathF.Abs(v);
        public static float length(float2 v) => MathF.Sqrt(dot(v, v));
        public static float length(float3 v) => MathF.Sqrt(dot(v, v));
        public static float length(float4 v) => MathF.Sqrt(dot(v, v));
        public static float distance(float2 a, float2 b) => length(b - a);
        public static float distance(float3 a, float3 b) => length(b - a);
        public static float distancesq(float a, float b) => (b - a) * (b - a);
        public static float3 normalize(float3 v) => v * rsqrt(dot(v, v));
        public static float4 normalize(float4 v) => v * rsqrt(dot(v, v));

        public static float3 forward() => new float3(0, 0, 1);
        public static float3 up() => new float3(0, 1, 0);
        public static float3 down() => new float3(0, -1, 0);
        public static float3 right() => new float3(1, 0, 0);
        public static float3 left() => new float3(-1, 0, 0);
        public static float3 up(quaternion q) => rotate(q, up());
        public static float3 right(quaternion q) => rotate(q, right());
        public static quaternion mul(quaternion a, quaternion b)
        {
            float4 p = a.value, q = b.value;
            float3 v = p.w * q.xyz + q.w * p.xyz + cross(p.xyz, q.xyz);
            return new quaternion(new float4(v, p.w * q.w - dot(p.xyz, q.xyz)));
        }
        public static float3 rotate(quaternion q, float3 v)
        {
            float3 u = q.value.xyz, t = 2f * cross(u, v);
            return v + q.value.w * t + cross(u, t);
        }
        public static quaternion conjugate(quaternion q) => new quaternion(-q.value.x, -q.value.y, -q.value.z, q.value.w);
        public static quaternion inverse(quaternion q) { var c = conjugate(q).value; return new quaternion(c / dot(q.value, q.value)); }
        public static float length(quaternion q) => length(q.value);
        public static float4 mul(float4x4 m, float4 v) => m.c0 * v.x + m.c1 * v.y + m.c2 * v.z + m.c3 * v.w;
        public static float4x4 mul(float4x4 a, float4x4 b) => new float4x4(mul(a, b.c0), mul(a, b.c1), mul(a, b.c2), mul(a, b.c3));
        public static float3 transform(float4x4 m, float3 p) => mul(m, new float4(p, 1)).xyz;
        public static float3 rotate(float4x4 m, float3 d) => mul(m, new float4(d, 0)).xyz;
        /// <summary>
        /// Uses Gauss-Jordan elimination with partial pivoting in double precision, so results can
        /// differ slightly from Unity's float inverse. A singular matrix leaves a zero pivot, and
        /// dividing by it gives infinities or NaN.
        /// </summary>
        public static float4x4 inverse(float4x4 m)
        {
            var a = new double[4, 8];
            for (int c = 0; c < 4; c++) for (int r = 0; r < 4; r++) { a[r, c] = m[c][r]; a[r, c + 4] = r == c ? 1 : 0; }
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (p != c) for (int k = 0; k < 8; k++) (a[p, k], a[c, k]) = (a[c, k], a[p, k]);
                double d = a[c, c];
                for (int k = 0; k < 8; k++) a[c, k] /= d;
                for (int r = 0; r < 4; r++) if (r != c) { double f = a[r, c]; for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k]; }
            }
            var o = default(float4x4);
            for (int c = 0; c < 4; c++) { var col = default(float4); for (int r = 0; r < 4; r++) col[r] = (float)a[r, c + 4]; o[c] = col; }
            return o;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static uint mix(uint h)
        {
            h ^= h >> 16; h *= 0x85EBCA6Bu; h ^= h >> 13; h *= 0xC2B2AE35u; h ^= h >> 16;
            return h;
        }
        static uint combine(uint h, uint v) => (h ^ (v * 0x9E3779B1u)) * 0x27D4EB2Fu + 0x165667B1u;
        /// <summary>
        /// These hash functions mix with their own constants, so every math.hash result, and each
        /// GetHashCode built on it, differs from what Unity.Mathematics returns for the same input.
        /// </summary>
        public static uint hash(uint v) => mix(combine(0x3C6EF372u, v));
        public static uint hash(uint2 v) => mix(combine(combine(0x3C6EF372u, v.x), v.y));
        public static uint hash(uint3 v) => mix(combine(combine(combine(0x3C6EF372u, v.x), v.y), v.z));
        public static uint hash(uint4 v) => mix(combine(combine(combine(combine(0x3C6EF372u, v.x), v.y), v.z), v.w));
        public static uint hash(int2 v) => hash(new uint2((uint)v.x, (uint)v.y));
        public static uint hash(int3 v) => hash(new uint3((uint)v.x, (uint)v.y, (uint)v.z));
        public static uint hash(float2 v) => hash(new uint2(asuint(v.x), asuint(v.y)));
        public static uint hash(float3 v) => hash(new uint3(asuint(v.x), asuint(v.y), asuint(v.z)));
        public static uint hash(float4 v) => hash(new uint4(asuint(v.x), asuint(v.y), asuint(v.z), asuint(v.w)));
    }

    [Serializable]
    public partial struct Random
    {
        public uint state;
        public Random(uint seed = 0x6E624EB7u) { state = seed; InitState(seed); }
        public void InitState(uint seed = 0x6E624EB7u)
        {
            if (seed == 0) throw new ArgumentException("Seed must be non-zero");
            state = seed;
            NextState();
        }
        /// <summary>
        /// Seeds from math.hash of the index, forced odd, whereas Unity seeds from a Wang hash of
        /// index + 62, so sequences made from an index differ from Unity's.
        /// </summary>
        public static Random CreateFromIndex(uint index) => new Random(math.hash(index ^ 0x5D588B65u) | 1u);
        uint NextState() { uint t = state; state ^= state << 13; state ^= state >> 17; state ^= state << 5; return t; }
        public uint NextUInt(uint max) => (uint)((NextState() * (ulong)max) >> 32);
        /// <summary>
        /// When max &lt;= min this returns min without advancing state, while Unity still draws a
        /// value, so every later number in the sequence shifts against Unity's.
        /// </summary>
        public uint NextUInt(uint min, uint max) => max > min ? min + NextUInt(max - min) : min;
        public uint3 NextUInt3(uint3 min, uint3 max) => new uint3(NextUInt(min.x, max.x), NextUInt(min.y, max.y), NextUInt(min.z, max.z));
        public float NextFloat() => math.asfloat(0x3F800000u | (NextState() >> 9)) - 1f;
    }
}
