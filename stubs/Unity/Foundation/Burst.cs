// Stand-in for Unity.Burst (+ Intrinsics): attributes, BurstCompiler, FunctionPointer, SharedStatic, v128. Nothing is compiled: code runs as plain .NET.
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Burst
{
    public enum FloatMode { Default, Strict, Deterministic, Fast }
    public enum FloatPrecision { Standard, High, Medium, Low }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public partial class BurstCompileAttribute : Attribute
    {
        public BurstCompileAttribute() { }
        public BurstCompileAttribute(FloatPrecision floatPrecision, FloatMode floatMode) { FloatPrecision = floatPrecision; FloatMode = floatMode; }
        public FloatMode FloatMode { get; set; }
        public FloatPrecision FloatPrecision { get; set; }
        public bool DisableDirectCall { get; set; }
    }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Struct | AttributeTargets.Method)] public sealed class NoAliasAttribute : Attribute { }

    public sealed partial class BurstCompilerOptions
    {
    }

    public static partial class BurstCompiler
    {
        public static readonly BurstCompilerOptions Options = new BurstCompilerOptions();
    }
}

namespace Unity.Burst.Intrinsics
{
    [Serializable, StructLayout(LayoutKind.Explicit, Size = 16)]
    public partial struct v128 : IEquatable<v128>
    {
        [FieldOffset(0)] public byte Byte0; [FieldOffset(1)] public byte Byte1; [FieldOffset(2)] public byte Byte2; [FieldOffset(3)] public byte Byte3;
        [FieldOffset(0)] public ushort UShort0; [FieldOffset(2)] public ushort UShort1; [FieldOffset(4)] public ushort UShort2; [FieldOffset(6)] public ushort UShort3;
        [FieldOffset(0)] public int SInt0; [FieldOffset(4)] public int SInt1; [FieldOffset(8)] public int SInt2; [FieldOffset(12)] public int SInt3;
        [FieldOffset(0)] public uint UInt0; [FieldOffset(4)] public uint UInt1; [FieldOffset(8)] public uint UInt2; [FieldOffset(12)] public uint UInt3;
        [FieldOffset(0)] public long SLong0; [FieldOffset(8)] public long SLong1;
        [FieldOffset(0)] public ulong ULong0; [FieldOffset(8)] public ulong ULong1;
        [FieldOffset(0)] public float Float0; [FieldOffset(4)] public float Float1; [FieldOffset(8)] public float Float2; [FieldOffset(12)] public float Float3;
        public v128(byte b) : this() { ULong0 = ULong1 = 0x0101010101010101UL * b; }
        public v128(int v) : this() { SInt0 = SInt1 = SInt2 = SInt3 = v; }
        public v128(uint v) : this() { UInt0 = UInt1 = UInt2 = UInt3 = v; }
        public v128(ulong v) : this() { ULong0 = ULong1 = v; }
        public v128(ulong a, ulong b) : this() { ULong0 = a; ULong1 = b; }
        public v128(uint a, uint b, uint c, uint d) : this() { UInt0 = a; UInt1 = b; UInt2 = c; UInt3 = d; }
        public v128(int a, int b, int c, int d) : this() { SInt0 = a; SInt1 = b; SInt2 = c; SInt3 = d; }
        public bool Equals(v128 o) => ULong0 == o.ULong0 && ULong1 == o.ULong1;
        public override bool Equals(object o) => o is v128 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(ULong0, ULong1);
        public override string ToString() => $"v128({ULong0:X16}, {ULong1:X16})";
    }
}
