// Stand-in for Unity.Mathematics: float2/3/4, int/uint vectors, quaternion, matrices, AABB.
#pragma warning disable CS8981
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Unity.Mathematics
{
    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct float2 : IEquatable<float2>, IFormattable
    {
        public float x, y;
        public float2(float x, float y) { this.x = x; this.y = y; }
        public float2(float v) { x = y = v; }
        public static implicit operator float2(UnityEngine.Vector2 v) => new float2(v.x, v.y);
        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator -(float2 a, float2 b) => new float2(a.x - b.x, a.y - b.y);
        /// <summary>
        /// Gives a single bool that is true only when every component is equal, unlike
        /// Unity.Mathematics, where == on a float2 yields a per-component bool2.
        /// </summary>
        public static bool operator ==(float2 a, float2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(float2 a, float2 b) => !(a == b);
        public bool Equals(float2 o) => x.Equals(o.x) && y.Equals(o.y);
        public override bool Equals(object o) => o is float2 v && Equals(v);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"float2({x}f, {y}f)";
        public string ToString(string f, IFormatProvider p) => $"float2({x.ToString(f, p)}f, {y.ToString(f, p)}f)";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct float3 : IEquatable<float3>, IFormattable
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float3(float2 xy, float z) { x = xy.x; y = xy.y; this.z = z; }
        public float3(float v) { x = y = z = v; }
        public static implicit operator float3(float v) => new float3(v);
        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3(float3 v) => new UnityEngine.Vector3(v.x, v.y, v.z);
        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
        public static float3 operator *(float a, float3 b) => new float3(a * b.x, a * b.y, a * b.z);
        public static float3 operator /(float3 a, float b) => new float3(a.x / b, a.y / b, a.z / b);
        public static float3 operator -(float3 a) => new float3(-a.x, -a.y, -a.z);
        /// <summary>
        /// Gives a single bool for all three components, where Unity.Mathematics returns a
        /// per-component bool3.
        /// </summary>
        public static bool operator ==(float3 a, float3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(float3 a, float3 b) => !(a == b);
        public float this[int i] { get => i switch { 0 => x, 1 => y, 2 => z, _ => throw new IndexOutOfRangeException() }; set { switch (i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; default: throw new IndexOutOfRangeException(); } } }
        public bool Equals(float3 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z);
        public override bool Equals(object o) => o is float3 v && Equals(v);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
        public string ToString(string f, IFormatProvider p) => $"float3({x.ToString(f, p)}f, {y.ToString(f, p)}f, {z.ToString(f, p)}f)";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct float4 : IEquatable<float4>, IFormattable
    {
        public float x, y, z, w;
        public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public float4(float3 xyz, float w) { x = xyz.x; y = xyz.y; z = xyz.z; this.w = w; }
        public float4(float v) { x = y = z = w = v; }
        public static float4 operator +(float4 a, float4 b) => new float4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        public static float4 operator *(float4 a, float b) => new float4(a.x * b, a.y * b, a.z * b, a.w * b);
        public static float4 operator /(float4 a, float b) => new float4(a.x / b, a.y / b, a.z / b, a.w / b);
        /// <summary>
        /// Gives a single bool for all four components, where Unity.Mathematics returns a
        /// per-component bool4.
        /// </summary>
        public static bool operator ==(float4 a, float4 b) => a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;
        public static bool operator !=(float4 a, float4 b) => !(a == b);
        public float this[int i] { get => i switch { 0 => x, 1 => y, 2 => z, 3 => w, _ => throw new IndexOutOfRangeException() }; set { switch (i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; case 3: w = value; break; default: throw new IndexOutOfRangeException(); } } }
        public float3 xyz { get => new float3(x, y, z); set { x = value.x; y = value.y; z = value.z; } }
        public bool Equals(float4 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
        public override bool Equals(object o) => o is float4 v && Equals(v);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"float4({x}f, {y}f, {z}f, {w}f)";
        public string ToString(string f, IFormatProvider p) => $"float4({x.ToString(f, p)}f, {y.ToString(f, p)}f, {z.ToString(f, p)}f, {w.ToString(f, p)}f)";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct int2 : IEquatable<int2>
    {
        public int x, y;
        public int2(int x, int y) { this.x = x; this.y = y; }
        public bool Equals(int2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is int2 v && Equals(v);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"int2({x}, {y})";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct int3 : IEquatable<int3>
    {
        public int x, y, z;
        public int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator float3(int3 v) => new float3(v.x, v.y, v.z);
        public bool Equals(int3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is int3 v && Equals(v);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"int3({x}, {y}, {z})";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct uint2 : IEquatable<uint2>
    {
        public uint x, y;
        public uint2(uint x, uint y) { this.x = x; this.y = y; }
        public bool Equals(uint2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is uint2 v && Equals(v);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"uint2({x}, {y})";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct uint3 : IEquatable<uint3>
    {
        public uint x, y, z;
        public uint3(uint x, uint y, uint z) { this.x = x; this.y = y; this.z = z; }
        public bool Equals(uint3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is uint3 v && Equals(v);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"uint3({x}, {y}, {z})";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct uint4 : IEquatable<uint4>
    {
        public uint x, y, z, w;
        public uint4(uint x, uint y, uint z, uint w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public bool Equals(uint4 o) => x == o.x && y == o.y && z == o.z && w == o.w;
        public override bool Equals(object o) => o is uint4 v && Equals(v);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"uint4({x}, {y}, {z}, {w})";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct float3x3 : IEquatable<float3x3>
    {
        public float3 c0, c1, c2;
        public float3x3(float3 c0, float3 c1, float3 c2) { this.c0 = c0; this.c1 = c1; this.c2 = c2; }
        public float3x3(quaternion q)
        {
            float4 v = q.value;
            float x = v.x, y = v.y, z = v.z, w = v.w;
            c0 = new float3(1 - 2 * (y * y + z * z), 2 * (x * y + w * z), 2 * (x * z - w * y));
            c1 = new float3(2 * (x * y - w * z), 1 - 2 * (x * x + z * z), 2 * (y * z + w * x));
            c2 = new float3(2 * (x * z + w * y), 2 * (y * z - w * x), 1 - 2 * (x * x + y * y));
        }
        public bool Equals(float3x3 o) => c0.Equals(o.c0) && c1.Equals(o.c1) && c2.Equals(o.c2);
        public override bool Equals(object o) => o is float3x3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(c0, c1, c2);
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct float4x4 : IEquatable<float4x4>
    {
        public float4 c0, c1, c2, c3;
        public static readonly float4x4 identity = new float4x4(new float4(1, 0, 0, 0), new float4(0, 1, 0, 0), new float4(0, 0, 1, 0), new float4(0, 0, 0, 1));
        public float4x4(float4 c0, float4 c1, float4 c2, float4 c3) { this.c0 = c0; this.c1 = c1; this.c2 = c2; this.c3 = c3; }
        public float4x4(float3x3 r, float3 t) { c0 = new float4(r.c0, 0); c1 = new float4(r.c1, 0); c2 = new float4(r.c2, 0); c3 = new float4(t, 1); }
        public float4x4(quaternion q, float3 t) : this(new float3x3(q), t) { }
        public static float4x4 TRS(float3 t, quaternion r, float3 s)
        {
            var m = new float3x3(r);
            return new float4x4(new float4(m.c0 * s.x, 0), new float4(m.c1 * s.y, 0), new float4(m.c2 * s.z, 0), new float4(t, 1));
        }
        public static float4x4 Scale(float3 s) => new float4x4(new float4(s.x, 0, 0, 0), new float4(0, s.y, 0, 0), new float4(0, 0, s.z, 0), new float4(0, 0, 0, 1));
        public float4 this[int i] { get => i switch { 0 => c0, 1 => c1, 2 => c2, 3 => c3, _ => throw new IndexOutOfRangeException() }; set { switch (i) { case 0: c0 = value; break; case 1: c1 = value; break; case 2: c2 = value; break; case 3: c3 = value; break; default: throw new IndexOutOfRangeException(); } } }
        public bool Equals(float4x4 o) => c0.Equals(o.c0) && c1.Equals(o.c1) && c2.Equals(o.c2) && c3.Equals(o.c3);
        public override bool Equals(object o) => o is float4x4 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(c0, c1, c2, c3);
        public override string ToString() => $"float4x4({c0}, {c1}, {c2}, {c3})";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct quaternion : IEquatable<quaternion>, IFormattable
    {
        public float4 value;
        public static readonly quaternion identity = new quaternion(0, 0, 0, 1);
        public quaternion(float x, float y, float z, float w) { value = new float4(x, y, z, w); }
        public quaternion(float4 value) { this.value = value; }
        public quaternion(float3x3 m)
        {
            float m00 = m.c0.x, m10 = m.c0.y, m20 = m.c0.z, m01 = m.c1.x, m11 = m.c1.y, m21 = m.c1.z, m02 = m.c2.x, m12 = m.c2.y, m22 = m.c2.z;
            float tr = m00 + m11 + m22, s;
            if (tr > 0) { s = MathF.Sqrt(tr + 1) * 2; value = new float4((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
            else if (m00 > m11 && m00 > m22) { s = MathF.Sqrt(1 + m00 - m11 - m22) * 2; value = new float4(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
            else if (m11 > m22) { s = MathF.Sqrt(1 + m11 - m00 - m22) * 2; value = new float4((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
            else { s = MathF.Sqrt(1 + m22 - m00 - m11) * 2; value = new float4((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
            value = math.normalize(value);
        }
        public quaternion(float4x4 m) : this(new float3x3(m.c0.xyz, m.c1.xyz, m.c2.xyz)) { }
        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.value.x, q.value.y, q.value.z, q.value.w);
        public static quaternion RotateX(float a) => new quaternion(MathF.Sin(a * 0.5f), 0, 0, MathF.Cos(a * 0.5f));
        public static quaternion RotateY(float a) => new quaternion(0, MathF.Sin(a * 0.5f), 0, MathF.Cos(a * 0.5f));
        public static quaternion RotateZ(float a) => new quaternion(0, 0, MathF.Sin(a * 0.5f), MathF.Cos(a * 0.5f));
        public static quaternion Euler(float3 r, math.RotationOrder order = math.RotationOrder.ZXY)
        {
            quaternion qx = RotateX(r.x), qy = RotateY(r.y), qz = RotateZ(r.z);
            return order switch
            {
                math.RotationOrder.XYZ => math.mul(qz, math.mul(qy, qx)),
                math.RotationOrder.XZY => math.mul(qy, math.mul(qz, qx)),
                math.RotationOrder.YXZ => math.mul(qz, math.mul(qx, qy)),
                math.RotationOrder.YZX => math.mul(qx, math.mul(qz, qy)),
                math.RotationOrder.ZYX => math.mul(qx, math.mul(qy, qz)),
                _ => math.mul(qy, math.mul(qx, qz)),
            };
        }
        public bool Equals(quaternion o) => value.Equals(o.value);
        public override bool Equals(object o) => o is quaternion v && Equals(v);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => $"quaternion({value.x}f, {value.y}f, {value.z}f, {value.w}f)";
        public string ToString(string f, IFormatProvider p) => $"quaternion({value.x.ToString(f, p)}f, {value.y.ToString(f, p)}f, {value.z.ToString(f, p)}f, {value.w.ToString(f, p)}f)";
    }

    [Serializable, StructLayout(LayoutKind.Sequential)]
    public partial struct AABB : IEquatable<AABB>
    {
        public float3 Center, Extents;
        public bool Equals(AABB o) => Center.Equals(o.Center) && Extents.Equals(o.Extents);
        public override bool Equals(object o) => o is AABB v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(Center, Extents);
        public override string ToString() => $"AABB(Center:{Center}, Extents:{Extents})";
    }
}
