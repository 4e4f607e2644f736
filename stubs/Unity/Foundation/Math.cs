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
        public const double PI_DBL = Math.PI;
        public const float TAU = PI * 2;
        public const float EPSILON = 1.1920929e-7f;
        public const float INFINITY = float.PositiveInfinity;
        public const float FLT_MIN_NORMAL = 1.175494351e-38f;
        public const float TODEGREES = 57.29578f;
        public const float TORADIANS = 0.01745329f;

        public static int min(int a, int b) => a < b ? a : b;
        public static int max(int a, int b) => a > b ? a : b;
        public static uint min(uint a, uint b) => a < b ? a : b;
        public static uint max(uint a, uint b) => a > b ? a : b;
        public static long min(long a, long b) => a < b ? a : b;
        public static long max(long a, long b) => a > b ? a : b;
        public static float min(float a, float b) => float.IsNaN(b) || a < b ? a : b;
        public static float max(float a, float b) => float.IsNaN(b) || a > b ? a : b;
        public static double min(double a, double b) => double.IsNaN(b) || a < b ? a : b;
        public static double max(double a, double b) => double.IsNaN(b) || a > b ? a : b;
        public static float2 min(float2 a, float2 b) => new float2(min(a.x, b.x), min(a.y, b.y));
        public static float2 max(float2 a, float2 b) => new float2(max(a.x, b.x), max(a.y, b.y));
        public static float3 min(float3 a, float3 b) => new float3(min(a.x, b.x), min(a.y, b.y), min(a.z, b.z));
        public static float3 max(float3 a, float3 b) => new float3(max(a.x, b.x), max(a.y, b.y), max(a.z, b.z));
        public static float4 min(float4 a, float4 b) => new float4(min(a.x, b.x), min(a.y, b.y), min(a.z, b.z), min(a.w, b.w));
        public static float4 max(float4 a, float4 b) => new float4(max(a.x, b.x), max(a.y, b.y), max(a.z, b.z), max(a.w, b.w));
        public static int3 min(int3 a, int3 b) => new int3(min(a.x, b.x), min(a.y, b.y), min(a.z, b.z));
        public static int3 max(int3 a, int3 b) => new int3(max(a.x, b.x), max(a.y, b.y), max(a.z, b.z));
        public static float cmin(float3 v) => min(min(v.x, v.y), v.z);
        public static float cmax(float3 v) => max(max(v.x, v.y), v.z);
        public static float csum(float3 v) => v.x + v.y + v.z;
        public static int clamp(int v, int a, int b) => max(a, min(b, v));
        public static uint clamp(uint v, uint a, uint b) => max(a, min(b, v));
        public static float clamp(float v, float a, float b) => max(a, min(b, v));
        public static double clamp(double v, double a, double b) => max(a, min(b, v));
        public static float2 clamp(float2 v, float2 a, float2 b) => max(a, min(b, v));
        public static float3 clamp(float3 v, float3 a, float3 b) => max(a, min(b, v));
        public static float4 clamp(float4 v, float4 a, float4 b) => max(a, min(b, v));
        public static float saturate(float v) => clamp(v, 0f, 1f);
        public static float2 saturate(float2 v) => clamp(v, 0f, 1f);
        public static float3 saturate(float3 v) => clamp(v, 0f, 1f);
        public static float4 saturate(float4 v) => clamp(v, 0f, 1f);
        public static int abs(int v) => Math.Abs(v);
        public static float abs(float v) => MathF.Abs(v);
        public static double abs(double v) => Math.Abs(v);
        public static float2 abs(float2 v) => new float2(abs(v.x), abs(v.y));
        public static float3 abs(float3 v) => new float3(abs(v.x), abs(v.y), abs(v.z));
        public static float4 abs(float4 v) => new float4(abs(v.x), abs(v.y), abs(v.z), abs(v.w));
        public static float sign(float v) => v > 0 ? 1f : v < 0 ? -1f : 0f;
        public static float3 sign(float3 v) => new float3(sign(v.x), sign(v.y), sign(v.z));
        public static float round(float v) => MathF.Round(v, MidpointRounding.ToEven);
        public static float2 round(float2 v) => new float2(round(v.x), round(v.y));
        public static float3 round(float3 v) => new float3(round(v.x), round(v.y), round(v.z));
        public static float4 round(float4 v) => new float4(round(v.x), round(v.y), round(v.z), round(v.w));
        public static float floor(float v) => MathF.Floor(v);
        public static float3 floor(float3 v) => new float3(floor(v.x), floor(v.y), floor(v.z));
        public static float ceil(float v) => MathF.Ceiling(v);
        public static float3 ceil(float3 v) => new float3(ceil(v.x), ceil(v.y), ceil(v.z));
        public static float frac(float v) => v - floor(v);
        public static float3 frac(float3 v) => v - floor(v);
        public static float sqrt(float v) => MathF.Sqrt(v);
        public static float3 sqrt(float3 v) => new float3(sqrt(v.x), sqrt(v.y), sqrt(v.z));
        public static float rsqrt(float v) => 1f / MathF.Sqrt(v);
        public static float rcp(float v) => 1f / v;
        public static float pow(float a, float b) => MathF.Pow(a, b);
        public static float3 pow(float3 a, float3 b) => new float3(pow(a.x, b.x), pow(a.y, b.y), pow(a.z, b.z));
        public static float exp(float v) => MathF.Exp(v);
        public static float exp2(float v) => MathF.Pow(2f, v);
        public static float log(float v) => MathF.Log(v);
        public static float log2(float v) => MathF.Log2(v);
        public static float sin(float v) => MathF.Sin(v);
        public static float cos(float v) => MathF.Cos(v);
        public static float tan(float v) => MathF.Tan(v);
        public static float asin(float v) => MathF.Asin(v);
        public static float acos(float v) => MathF.Acos(v);
        public static float atan(float v) => MathF.Atan(v);
        public static float atan2(float y, float x) => MathF.Atan2(y, x);
        public static void sincos(float v, out float s, out float c) { s = MathF.Sin(v); c = MathF.Cos(v); }
        public static float radians(float deg) => deg * TORADIANS;
        public static float3 radians(float3 deg) => deg * TORADIANS;
        public static float degrees(float rad) => rad * TODEGREES;
        public static float3 degrees(float3 rad) => rad * TODEGREES;
        public static bool isnan(float v) => float.IsNaN(v);
        public static bool isfinite(float v) => float.IsFinite(v);
        public static float step(float edge, float x) => x >= edge ? 1f : 0f;
        public static float smoothstep(float a, float b, float x) { var t = saturate((x - a) / (b - a)); return t * t * (3f - 2f * t); }
        public static float lerp(float a, float b, float t) => a + t * (b - a);
        public static double lerp(double a, double b, double t) => a + t * (b - a);
        public static float2 lerp(float2 a, float2 b, float t) => a + t * (b - a);
        public static float3 lerp(float3 a, float3 b, float t) => a + t * (b - a);
        public static float4 lerp(float4 a, float4 b, float t) => a + t * (b - a);
        public static float3 lerp(float3 a, float3 b, float3 t) => a + t * (b - a);
        public static float unlerp(float a, float b, float x) => (x - a) / (b - a);
        public static float remap(float a, float b, float c, float d, float x) => lerp(c, d, unlerp(a, b, x));
        public static float select(float a, float b, bool c) => c ? b : a;
        public static int select(int a, int b, bool c) => c ? b : a;
        public static float3 select(float3 a, float3 b, bool c) => c ? b : a;
        public static uint asuint(float v) => BitConverter.SingleToUInt32Bits(v);
        public static int asint(float v) => BitConverter.SingleToInt32Bits(v);
        public static float asfloat(uint v) => BitConverter.UInt32BitsToSingle(v);
        public static float asfloat(int v) => BitConverter.Int32BitsToSingle(v);
        public static int ceilpow2(int x) { x -= 1; x |= x >> 1; x |= x >> 2; x |= x >> 4; x |= x >> 8; x |= x >> 16; return x + 1; }
        public static int lzcnt(uint x) => System.Numerics.BitOperations.LeadingZeroCount(x);
        public static int tzcnt(uint x) => x == 0 ? 32 : System.Numerics.BitOperations.TrailingZeroCount(x);
        public static int tzcnt(ulong x) => x == 0 ? 64 : System.Numerics.BitOperations.TrailingZeroCount(x);
        public static int countbits(uint x) => System.Numerics.BitOperations.PopCount(x);
        public static int countbits(ulong x) => System.Numerics.BitOperations.PopCount(x);

        public static float dot(float2 a, float2 b) => a.x * b.x + a.y * b.y;
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float dot(float4 a, float4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static float dot(quaternion a, quaternion b) => dot(a.value, b.value);
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float length(float v) => MathF.Abs(v);
        public static float length(float2 v) => MathF.Sqrt(dot(v, v));
        public static float length(float3 v) => MathF.Sqrt(dot(v, v));
        public static float length(float4 v) => MathF.Sqrt(dot(v, v));
        public static float lengthsq(float v) => v * v;
        public static float lengthsq(float2 v) => dot(v, v);
        public static float lengthsq(float3 v) => dot(v, v);
        public static float lengthsq(float4 v) => dot(v, v);
        public static float distance(float a, float b) => MathF.Abs(b - a);
        public static float distance(float2 a, float2 b) => length(b - a);
        public static float distance(float3 a, float3 b) => length(b - a);
        public static float distance(float4 a, float4 b) => length(b - a);
        public static float distancesq(float a, float b) => (b - a) * (b - a);
        public static float distancesq(float2 a, float2 b) => lengthsq(b - a);
        public static float distancesq(float3 a, float3 b) => lengthsq(b - a);
        public static float distancesq(float4 a, float4 b) => lengthsq(b - a);
        public static float2 normalize(float2 v) => v * rsqrt(dot(v, v));
        public static float3 normalize(float3 v) => v * rsqrt(dot(v, v));
        public static float4 normalize(float4 v) => v * rsqrt(dot(v, v));
        public static float2 normalizesafe(float2 v, float2 d = default) { var l = dot(v, v); return l > FLT_MIN_NORMAL ? v * rsqrt(l) : d; }
        public static float3 normalizesafe(float3 v, float3 d = default) { var l = dot(v, v); return l > FLT_MIN_NORMAL ? v * rsqrt(l) : d; }
        public static float3 reflect(float3 i, float3 n) => i - 2f * n * dot(i, n);
        public static float3 project(float3 a, float3 onto) => dot(a, onto) / dot(onto, onto) * onto;

        public static float3 forward() => new float3(0, 0, 1);
        public static float3 back() => new float3(0, 0, -1);
        public static float3 up() => new float3(0, 1, 0);
        public static float3 down() => new float3(0, -1, 0);
        public static float3 right() => new float3(1, 0, 0);
        public static float3 left() => new float3(-1, 0, 0);
        public static float3 forward(quaternion q) => rotate(q, forward());
        public static float3 up(quaternion q) => rotate(q, up());
        public static float3 right(quaternion q) => rotate(q, right());

        public static quaternion quaternion(float x, float y, float z, float w) => new quaternion(x, y, z, w);
        public static float3 float3(float x, float y, float z) => new float3(x, y, z);
        public static float2 float2(float x, float y) => new float2(x, y);
        public static float4 float4(float x, float y, float z, float w) => new float4(x, y, z, w);
        public static quaternion mul(quaternion a, quaternion b)
        {
            float4 p = a.value, q = b.value;
            float3 v = p.w * q.xyz + q.w * p.xyz + cross(p.xyz, q.xyz);
            return new quaternion(new float4(v, p.w * q.w - dot(p.xyz, q.xyz)));
        }
        public static float3 mul(quaternion q, float3 v) => rotate(q, v);
        public static float3 rotate(quaternion q, float3 v)
        {
            float3 u = q.value.xyz, t = 2f * cross(u, v);
            return v + q.value.w * t + cross(u, t);
        }
        public static quaternion conjugate(quaternion q) => new quaternion(-q.value.x, -q.value.y, -q.value.z, q.value.w);
        public static quaternion inverse(quaternion q) { var c = conjugate(q).value; return new quaternion(c / dot(q.value, q.value)); }
        public static quaternion normalize(quaternion q) => new quaternion(normalize(q.value));
        public static quaternion normalizesafe(quaternion q) { var l = dot(q.value, q.value); return l > FLT_MIN_NORMAL ? new quaternion(q.value * rsqrt(l)) : Mathematics.quaternion.identity; }
        public static float length(quaternion q) => length(q.value);
        public static float angle(quaternion a, quaternion b) { var d = min(abs(dot(a, b)), 1f); return 2f * acos(d); }
        public static quaternion nlerp(quaternion a, quaternion b, float t)
        {
            var d = dot(a, b);
            if (d < 0) b = new quaternion(-b.value);
            return normalize(new quaternion(lerp(a.value, b.value, t)));
        }
        public static quaternion slerp(quaternion a, quaternion b, float t)
        {
            var d = dot(a, b);
            if (d < 0) { d = -d; b = new quaternion(-b.value); }
            if (d > 0.9995f) return nlerp(a, b, t);
            float th = acos(d), s = sin(th);
            return new quaternion(a.value * (sin((1 - t) * th) / s) + b.value * (sin(t * th) / s));
        }
        public static float4 mul(float4x4 m, float4 v) => m.c0 * v.x + m.c1 * v.y + m.c2 * v.z + m.c3 * v.w;
        public static float3 mul(float3x3 m, float3 v) => m.c0 * v.x + m.c1 * v.y + m.c2 * v.z;
        public static float4x4 mul(float4x4 a, float4x4 b) => new float4x4(mul(a, b.c0), mul(a, b.c1), mul(a, b.c2), mul(a, b.c3));
        public static float3x3 mul(float3x3 a, float3x3 b) => new float3x3(mul(a, b.c0), mul(a, b.c1), mul(a, b.c2));
        public static float3 transform(float4x4 m, float3 p) => mul(m, new float4(p, 1)).xyz;
        public static float3 rotate(float4x4 m, float3 d) => mul(m, new float4(d, 0)).xyz;
        public static float3x3 transpose(float3x3 m) => new float3x3(new float3(m.c0.x, m.c1.x, m.c2.x), new float3(m.c0.y, m.c1.y, m.c2.y), new float3(m.c0.z, m.c1.z, m.c2.z));
        public static float4x4 transpose(float4x4 m) => new float4x4(new float4(m.c0.x, m.c1.x, m.c2.x, m.c3.x), new float4(m.c0.y, m.c1.y, m.c2.y, m.c3.y), new float4(m.c0.z, m.c1.z, m.c2.z, m.c3.z), new float4(m.c0.w, m.c1.w, m.c2.w, m.c3.w));
        public static float4x4 fastinverse(float4x4 m)
        {
            var r = transpose(new float3x3(m.c0.xyz, m.c1.xyz, m.c2.xyz));
            return new float4x4(r, -mul(r, m.c3.xyz));
        }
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
        public static uint hash(uint v) => mix(combine(0x3C6EF372u, v));
        public static uint hash(int v) => hash((uint)v);
        public static uint hash(float v) => hash(asuint(v));
        public static uint hash(uint2 v) => mix(combine(combine(0x3C6EF372u, v.x), v.y));
        public static uint hash(uint3 v) => mix(combine(combine(combine(0x3C6EF372u, v.x), v.y), v.z));
        public static uint hash(uint4 v) => mix(combine(combine(combine(combine(0x3C6EF372u, v.x), v.y), v.z), v.w));
        public static uint hash(int2 v) => hash(new uint2((uint)v.x, (uint)v.y));
        public static uint hash(int3 v) => hash(new uint3((uint)v.x, (uint)v.y, (uint)v.z));
        public static uint hash(float2 v) => hash(new uint2(asuint(v.x), asuint(v.y)));
        public static uint hash(float3 v) => hash(new uint3(asuint(v.x), asuint(v.y), asuint(v.z)));
        public static uint hash(float4 v) => hash(new uint4(asuint(v.x), asuint(v.y), asuint(v.z), asuint(v.w)));
        public static uint hash(quaternion q) => hash(q.value);
        public static unsafe uint hash(void* p, int bytes, uint seed = 0)
        {
            uint h = 0x3C6EF372u ^ seed;
            byte* b = (byte*)p;
            for (int i = 0; i < bytes; i++) h = combine(h, b[i]);
            return mix(h);
        }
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
        public static Random CreateFromIndex(uint index) => new Random(math.hash(index ^ 0x5D588B65u) | 1u);
        uint NextState() { uint t = state; state ^= state << 13; state ^= state >> 17; state ^= state << 5; return t; }
        public bool NextBool() => (NextState() & 1) == 1;
        public uint NextUInt() => NextState() - 1u;
        public uint NextUInt(uint max) => (uint)((NextState() * (ulong)max) >> 32);
        public uint NextUInt(uint min, uint max) => max > min ? min + NextUInt(max - min) : min;
        public uint3 NextUInt3(uint3 min, uint3 max) => new uint3(NextUInt(min.x, max.x), NextUInt(min.y, max.y), NextUInt(min.z, max.z));
        public int NextInt() => (int)NextState() ^ -2147483648;
        public int NextInt(int max) => max > 0 ? (int)((NextState() * (ulong)max) >> 32) : 0;
        public int NextInt(int min, int max) => max > min ? min + (int)((NextState() * (ulong)(uint)(max - min)) >> 32) : min;
        public int3 NextInt3(int3 min, int3 max) => new int3(NextInt(min.x, max.x), NextInt(min.y, max.y), NextInt(min.z, max.z));
        public float NextFloat() => math.asfloat(0x3F800000u | (NextState() >> 9)) - 1f;
        public float NextFloat(float max) => NextFloat() * max;
        public float NextFloat(float min, float max) => min + NextFloat() * (max - min);
        public float2 NextFloat2() => new float2(NextFloat(), NextFloat());
        public float2 NextFloat2(float2 min, float2 max) => min + NextFloat2() * (max - min);
        public float3 NextFloat3() => new float3(NextFloat(), NextFloat(), NextFloat());
        public float3 NextFloat3(float3 max) => NextFloat3() * max;
        public float3 NextFloat3(float3 min, float3 max) => min + NextFloat3() * (max - min);
        public float4 NextFloat4() => new float4(NextFloat(), NextFloat(), NextFloat(), NextFloat());
        public float3 NextFloat3Direction()
        {
            float z = NextFloat(-1f, 1f), a = NextFloat(0f, math.TAU), r = math.sqrt(math.max(1f - z * z, 0f));
            return new float3(r * math.cos(a), r * math.sin(a), z);
        }
        public quaternion NextQuaternionRotation()
        {
            float u1 = NextFloat(), u2 = NextFloat(math.TAU), u3 = NextFloat(math.TAU), a = math.sqrt(1 - u1), b = math.sqrt(u1);
            return new quaternion(a * math.sin(u2), a * math.cos(u2), b * math.sin(u3), b * math.cos(u3));
        }
    }
}
