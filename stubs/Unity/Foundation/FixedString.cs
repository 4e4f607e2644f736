// Stand-in for Unity.Collections fixed strings: FixedString32/64/128/512/4096Bytes (UTF-8 bytes with a length).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Unity.Collections
{
    public enum FormatError { None, Overflow, BadFormatSpecifier }
    public enum CopyError { None, Truncation }

    public interface IUTF8Bytes
    {
    }

    // Layout of every fixed string: a ushort byte length, then the UTF-8 bytes and a terminating zero.
    internal static class FixedStringUtil
    {
        internal static Span<byte> Raw<T>(ref T fs) where T : struct => MemoryMarshal.CreateSpan(ref Unsafe.As<T, byte>(ref fs), Unsafe.SizeOf<T>());
        internal static int Cap<T>() where T : struct => Unsafe.SizeOf<T>() - 3;
        internal static int Len<T>(ref T fs) where T : struct => Unsafe.As<T, ushort>(ref fs);
        internal static ReadOnlySpan<byte> Bytes<T>(ref T fs) where T : struct => Raw(ref fs).Slice(2, Len(ref fs));
        internal static void SetLen<T>(ref T fs, int n) where T : struct
        {
            if (n < 0 || n > Cap<T>()) throw new ArgumentOutOfRangeException(nameof(n), $"Length {n} exceeds capacity {Cap<T>()}");
            var raw = Raw(ref fs);
            int old = Len(ref fs);
            if (n < old) raw.Slice(2 + n, old - n).Clear();
            Unsafe.As<T, ushort>(ref fs) = (ushort)n;
            raw[2 + n] = 0;
        }
        internal static FormatError Append<T>(ref T fs, ReadOnlySpan<byte> utf8) where T : struct
        {
            int len = Len(ref fs);
            if (len + utf8.Length > Cap<T>()) return FormatError.Overflow;
            utf8.CopyTo(Raw(ref fs).Slice(2 + len));
            SetLen(ref fs, len + utf8.Length);
            return FormatError.None;
        }
        internal static CopyError CopyFrom<T>(ref T fs, string s) where T : struct
        {
            SetLen(ref fs, 0);
            if (string.IsNullOrEmpty(s)) return CopyError.None;
            var bytes = Encoding.UTF8.GetBytes(s);
            if (bytes.Length <= Cap<T>()) { Append(ref fs, bytes); return CopyError.None; }
            int n = Cap<T>();
            while (n > 0 && (bytes[n] & 0xC0) == 0x80) n--;
            Append(ref fs, bytes.AsSpan(0, n));
            return CopyError.Truncation;
        }
        internal static void Init<T>(ref T fs, string s) where T : struct
        {
            if (CopyFrom(ref fs, s) != CopyError.None) throw new ArgumentException($"String of {Encoding.UTF8.GetByteCount(s)} UTF-8 bytes does not fit in {typeof(T).Name} (capacity {Cap<T>()})");
        }
        internal static string ToString<T>(ref T fs) where T : struct => Encoding.UTF8.GetString(Bytes(ref fs));
        /// <summary>
        /// System.HashCode is seeded per process, so these hashes change between runs, unlike
        /// Unity's fixed strings, whose hash of the same bytes stays stable.
        /// </summary>
        internal static int Hash(ReadOnlySpan<byte> b) { var h = new HashCode(); h.AddBytes(b); return h.ToHashCode(); }
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Size = 32)]
    public unsafe partial struct FixedString32Bytes : IUTF8Bytes, IEquatable<FixedString32Bytes>, IComparable<FixedString32Bytes>, IEquatable<string>
    {
        internal ushort utf8LengthInBytes;
        internal fixed byte bytes[30];
        public FixedString32Bytes(string source) { this = default; FixedStringUtil.Init(ref this, source); }
        public static implicit operator FixedString32Bytes(string s) => new FixedString32Bytes(s);
        public readonly string Value => ToString();
        internal readonly ReadOnlySpan<byte> Span { get { var c = this; return FixedStringUtil.Bytes(ref c).ToArray(); } }
        public override readonly string ToString() { var c = this; return FixedStringUtil.ToString(ref c); }
        public override readonly int GetHashCode() => FixedStringUtil.Hash(Span);
        public readonly bool Equals(FixedString32Bytes other) => Span.SequenceEqual(other.Span);
        /// <summary>
        /// A null argument counts as the empty string here, so an empty fixed string equals null,
        /// whereas Unity compares ToString() with the argument and gives false for null; the other
        /// sizes do the same.
        /// </summary>
        public readonly bool Equals(string other) => ToString() == (other ?? "");
        public override readonly bool Equals(object obj) => obj switch { FixedString32Bytes f => Equals(f), string s => Equals(s), IUTF8Bytes u => ToString() == u.ToString(), _ => false };
        public readonly int CompareTo(FixedString32Bytes other) => Span.SequenceCompareTo(other.Span);
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Size = 64)]
    public unsafe partial struct FixedString64Bytes : IUTF8Bytes, IEquatable<FixedString64Bytes>, IComparable<FixedString64Bytes>, IEquatable<string>
    {
        internal ushort utf8LengthInBytes;
        internal fixed byte bytes[62];
        public FixedString64Bytes(string source) { this = default; FixedStringUtil.Init(ref this, source); }
        public static implicit operator FixedString64Bytes(string s) => new FixedString64Bytes(s);
        public readonly string Value => ToString();
        internal readonly ReadOnlySpan<byte> Span { get { var c = this; return FixedStringUtil.Bytes(ref c).ToArray(); } }
        public override readonly string ToString() { var c = this; return FixedStringUtil.ToString(ref c); }
        public override readonly int GetHashCode() => FixedStringUtil.Hash(Span);
        public readonly bool Equals(FixedString64Bytes other) => Span.SequenceEqual(other.Span);
        public readonly bool Equals(string other) => ToString() == (other ?? "");
        public override readonly bool Equals(object obj) => obj switch { FixedString64Bytes f => Equals(f), string s => Equals(s), IUTF8Bytes u => ToString() == u.ToString(), _ => false };
        public readonly int CompareTo(FixedString64Bytes other) => Span.SequenceCompareTo(other.Span);
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Size = 128)]
    public unsafe partial struct FixedString128Bytes : IUTF8Bytes, IEquatable<FixedString128Bytes>, IComparable<FixedString128Bytes>, IEquatable<string>
    {
        internal ushort utf8LengthInBytes;
        internal fixed byte bytes[126];
        public FixedString128Bytes(string source) { this = default; FixedStringUtil.Init(ref this, source); }
        public static implicit operator FixedString128Bytes(string s) => new FixedString128Bytes(s);
        public readonly string Value => ToString();
        internal readonly ReadOnlySpan<byte> Span { get { var c = this; return FixedStringUtil.Bytes(ref c).ToArray(); } }
        public override readonly string ToString() { var c = this; return FixedStringUtil.ToString(ref c); }
        public override readonly int GetHashCode() => FixedStringUtil.Hash(Span);
        public readonly bool Equals(FixedString128Bytes other) => Span.SequenceEqual(other.Span);
        public readonly bool Equals(string other) => ToString() == (other ?? "");
        public override readonly bool Equals(object obj) => obj switch { FixedString128Bytes f => Equals(f), string s => Equals(s), IUTF8Bytes u => ToString() == u.ToString(), _ => false };
        public readonly int CompareTo(FixedString128Bytes other) => Span.SequenceCompareTo(other.Span);
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Size = 512)]
    public unsafe partial struct FixedString512Bytes : IUTF8Bytes, IEquatable<FixedString512Bytes>, IComparable<FixedString512Bytes>, IEquatable<string>
    {
        internal ushort utf8LengthInBytes;
        internal fixed byte bytes[510];
        public FixedString512Bytes(string source) { this = default; FixedStringUtil.Init(ref this, source); }
        public static implicit operator FixedString512Bytes(string s) => new FixedString512Bytes(s);
        public FormatError Append(string s) => FixedStringUtil.Append(ref this, Encoding.UTF8.GetBytes(s ?? ""));
        public FormatError Append<T2>(in T2 other) where T2 : struct, IUTF8Bytes { var o = other; return FixedStringUtil.Append(ref this, FixedStringUtil.Bytes(ref o)); }
        public readonly string Value => ToString();
        internal readonly ReadOnlySpan<byte> Span { get { var c = this; return FixedStringUtil.Bytes(ref c).ToArray(); } }
        public override readonly string ToString() { var c = this; return FixedStringUtil.ToString(ref c); }
        public override readonly int GetHashCode() => FixedStringUtil.Hash(Span);
        public readonly bool Equals(FixedString512Bytes other) => Span.SequenceEqual(other.Span);
        public readonly bool Equals(string other) => ToString() == (other ?? "");
        public override readonly bool Equals(object obj) => obj switch { FixedString512Bytes f => Equals(f), string s => Equals(s), IUTF8Bytes u => ToString() == u.ToString(), _ => false };
        public readonly int CompareTo(FixedString512Bytes other) => Span.SequenceCompareTo(other.Span);
    }
}
