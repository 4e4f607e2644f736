// Stand-in for Unity.Burst (+ Intrinsics): attributes, BurstCompiler, v128. Nothing is compiled: code runs as plain .NET.
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public partial class BurstCompileAttribute : Attribute
    {
        public bool DisableDirectCall { get; set; }
    }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Struct | AttributeTargets.Method)] public sealed class NoAliasAttribute : Attribute { }

    public sealed partial class BurstCompilerOptions
    {
    }

    public static partial class BurstCompiler
    {
        /// <summary>
        /// Options holds no settings in this stub, whereas Burst exposes switches such as
        /// EnableBurstCompilation on it.
        /// </summary>
        public static readonly BurstCompilerOptions Options = new BurstCompilerOptions();
    }
}

namespace Unity.Burst.Intrinsics
{
    [Serializable, StructLayout(LayoutKind.Sequential, Size = 16)]
    public partial struct v128 : IEquatable<v128>
    {
        public ulong ULong0, ULong1;
        public bool Equals(v128 o) => ULong0 == o.ULong0 && ULong1 == o.ULong1;
        public override bool Equals(object o) => o is v128 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(ULong0, ULong1);
        public override string ToString() => $"v128({ULong0:X16}, {ULong1:X16})";
    }
}
