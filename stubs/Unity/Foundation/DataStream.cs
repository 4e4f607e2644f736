// Stand-in for Unity.Collections DataStreamWriter/DataStreamReader/StreamCompressionModel: bit-packed byte streams.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Unity.Collections
{
    // Packed values here use a plain encoding: varints in 8-bit groups (7 data bits + continuation),
    // zigzag for signed deltas, and a 1-bit "unchanged" flag before a raw 32-bit float.
    public partial struct StreamCompressionModel
    {
        public static StreamCompressionModel Default => default;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe partial struct DataStreamWriter
    {
        byte* m_Buffer;
        int m_Capacity;
        int m_Length;
        int m_BitIndex;
        int m_Failed;
        NativeArray<byte> m_Owned;

        public DataStreamWriter(int length, Allocator allocator)
        {
            this = default;
            m_Owned = new NativeArray<byte>(length, allocator);
            m_Buffer = (byte*)m_Owned.m_Buffer;
            m_Capacity = length;
        }
        public DataStreamWriter(NativeArray<byte> data)
        {
            this = default;
            if (data.m_Buffer == null && data.Length > 0) throw new ArgumentException("The array has no buffer", nameof(data));
            m_Buffer = (byte*)data.m_Buffer;
            m_Capacity = data.Length;
        }
        public DataStreamWriter(byte* data, int length) { this = default; m_Buffer = data; m_Capacity = length; }

        public static bool IsLittleEndian => BitConverter.IsLittleEndian;
        public readonly bool IsCreated => m_Buffer != null;
        public readonly int Capacity => m_Capacity;
        public readonly int Length => m_Length + (m_BitIndex > 0 ? 1 : 0);
        public readonly int LengthInBits => m_Length * 8 + m_BitIndex;
        public readonly bool HasFailedWrites => m_Failed != 0;
        public readonly NativeArray<byte> AsNativeArray() => new NativeArray<byte>(m_Buffer, Length);
        public readonly byte* GetUnsafeReadOnlyPtr() => m_Buffer;
        public void Clear() { m_Length = 0; m_BitIndex = 0; m_Failed = 0; }
        public void Flush() { if (m_BitIndex > 0) { m_Length++; m_BitIndex = 0; } }
        public void Dispose() { if (m_Owned.IsCreated) m_Owned.Dispose(); this = default; }

        bool Reserve(int bytes)
        {
            Flush();
            if (m_Length + bytes <= m_Capacity) return true;
            m_Failed = 1;
            return false;
        }
        public bool WriteRawBits(uint value, int numbits)
        {
            if (numbits < 0 || numbits > 32) throw new ArgumentOutOfRangeException(nameof(numbits));
            if (LengthInBits + numbits > m_Capacity * 8) { m_Failed = 1; return false; }
            if (numbits < 32) value &= (1u << numbits) - 1;
            while (numbits > 0)
            {
                int take = Math.Min(8 - m_BitIndex, numbits);
                if (m_BitIndex == 0) m_Buffer[m_Length] = 0;
                m_Buffer[m_Length] |= (byte)((value & ((1u << take) - 1)) << m_BitIndex);
                value >>= take; numbits -= take; m_BitIndex += take;
                if (m_BitIndex == 8) { m_Length++; m_BitIndex = 0; }
            }
            return true;
        }
        bool WriteRaw<T>(T value) where T : unmanaged
        {
            if (!Reserve(sizeof(T))) return false;
            Unsafe.WriteUnaligned(m_Buffer + m_Length, value);
            m_Length += sizeof(T);
            return true;
        }
        public bool WriteByte(byte value) => WriteRaw(value);
        public bool WriteSByte(sbyte value) => WriteRaw(value);
        public bool WriteShort(short value) => WriteRaw(value);
        public bool WriteUShort(ushort value) => WriteRaw(value);
        public bool WriteInt(int value) => WriteRaw(value);
        public bool WriteUInt(uint value) => WriteRaw(value);
        public bool WriteLong(long value) => WriteRaw(value);
        public bool WriteULong(ulong value) => WriteRaw(value);
        public bool WriteFloat(float value) => WriteRaw(value);
        public bool WriteDouble(double value) => WriteRaw(value);
        public bool WriteShortNetworkByteOrder(short value) => WriteRaw(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(value));
        public bool WriteUShortNetworkByteOrder(ushort value) => WriteRaw(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(value));
        public bool WriteIntNetworkByteOrder(int value) => WriteRaw(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(value));
        public bool WriteUIntNetworkByteOrder(uint value) => WriteRaw(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(value));
        public bool WriteBytes(ReadOnlySpan<byte> data)
        {
            if (!Reserve(data.Length)) return false;
            data.CopyTo(new Span<byte>(m_Buffer + m_Length, data.Length));
            m_Length += data.Length;
            return true;
        }
        public bool WriteBytes(NativeArray<byte> data) => WriteBytes(data.AsSpan());
        public bool WriteBytesUnsafe(byte* data, int bytes) => WriteBytes(new ReadOnlySpan<byte>(data, bytes));

        public bool WritePackedUInt(uint value, in StreamCompressionModel model = default)
        {
            while (value >= 0x80) { if (!WriteRawBits((value & 0x7F) | 0x80, 8)) return false; value >>= 7; }
            return WriteRawBits(value, 8);
        }
        public bool WritePackedULong(ulong value, in StreamCompressionModel model = default)
        {
            while (value >= 0x80) { if (!WriteRawBits((uint)(value & 0x7F) | 0x80, 8)) return false; value >>= 7; }
            return WriteRawBits((uint)value, 8);
        }
        public bool WritePackedInt(int value, in StreamCompressionModel model = default) => WritePackedUInt((uint)((value << 1) ^ (value >> 31)), model);
        public bool WritePackedLong(long value, in StreamCompressionModel model = default) => WritePackedULong((ulong)((value << 1) ^ (value >> 63)), model);
        public bool WritePackedUIntDelta(uint value, uint baseline, in StreamCompressionModel model = default) => WritePackedInt(unchecked((int)(value - baseline)), model);
        public bool WritePackedIntDelta(int value, int baseline, in StreamCompressionModel model = default) => WritePackedInt(unchecked(value - baseline), model);
        public bool WritePackedULongDelta(ulong value, ulong baseline, in StreamCompressionModel model = default) => WritePackedLong(unchecked((long)(value - baseline)), model);
        public bool WritePackedLongDelta(long value, long baseline, in StreamCompressionModel model = default) => WritePackedLong(unchecked(value - baseline), model);
        public bool WritePackedFloat(float value, in StreamCompressionModel model = default) => WritePackedFloatDelta(value, 0f, model);
        public bool WritePackedFloatDelta(float value, float baseline, in StreamCompressionModel model = default)
        {
            uint v = BitConverter.SingleToUInt32Bits(value);
            if (v == BitConverter.SingleToUInt32Bits(baseline)) return WriteRawBits(0, 1);
            return WriteRawBits(1, 1) && WriteRawBits(v, 32);
        }
        public bool WritePackedDoubleDelta(double value, double baseline, in StreamCompressionModel model = default)
        {
            ulong v = BitConverter.DoubleToUInt64Bits(value);
            if (v == BitConverter.DoubleToUInt64Bits(baseline)) return WriteRawBits(0, 1);
            return WriteRawBits(1, 1) && WriteRawBits((uint)v, 32) && WriteRawBits((uint)(v >> 32), 32);
        }

        bool WriteFixed<T>(T str) where T : struct
        {
            var b = FixedStringUtil.Bytes(ref str);
            return WriteUShort((ushort)b.Length) && WriteBytes(b);
        }
        bool WritePackedFixedDelta<T>(T str, T baseline, in StreamCompressionModel model) where T : struct
        {
            var b = FixedStringUtil.Bytes(ref str);
            var bl = FixedStringUtil.Bytes(ref baseline);
            if (!WritePackedUIntDelta((uint)b.Length, (uint)bl.Length, model)) return false;
            for (int i = 0; i < b.Length; i++)
                if (!WritePackedUIntDelta(b[i], i < bl.Length ? bl[i] : 0u, model)) return false;
            return true;
        }
        public bool WriteFixedString32(FixedString32Bytes str) => WriteFixed(str);
        public bool WriteFixedString64(FixedString64Bytes str) => WriteFixed(str);
        public bool WriteFixedString128(FixedString128Bytes str) => WriteFixed(str);
        public bool WriteFixedString512(FixedString512Bytes str) => WriteFixed(str);
        public bool WriteFixedString4096(FixedString4096Bytes str) => WriteFixed(str);
        public bool WritePackedFixedString32Delta(FixedString32Bytes str, FixedString32Bytes baseline, in StreamCompressionModel model) => WritePackedFixedDelta(str, baseline, model);
        public bool WritePackedFixedString64Delta(FixedString64Bytes str, FixedString64Bytes baseline, in StreamCompressionModel model) => WritePackedFixedDelta(str, baseline, model);
        public bool WritePackedFixedString128Delta(FixedString128Bytes str, FixedString128Bytes baseline, in StreamCompressionModel model) => WritePackedFixedDelta(str, baseline, model);
        public bool WritePackedFixedString512Delta(FixedString512Bytes str, FixedString512Bytes baseline, in StreamCompressionModel model) => WritePackedFixedDelta(str, baseline, model);
        public bool WritePackedFixedString4096Delta(FixedString4096Bytes str, FixedString4096Bytes baseline, in StreamCompressionModel model) => WritePackedFixedDelta(str, baseline, model);
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe partial struct DataStreamReader
    {
        byte* m_Buffer;
        int m_Length;
        int m_ReadByte;
        int m_BitIndex;
        int m_Failed;

        public DataStreamReader(NativeArray<byte> array)
        {
            this = default;
            if (array.m_Buffer == null && array.Length > 0) throw new ArgumentException("The array has no buffer", nameof(array));
            m_Buffer = (byte*)array.m_Buffer;
            m_Length = array.Length;
        }
        public DataStreamReader(byte* data, int length) { this = default; m_Buffer = data; m_Length = length; }

        public static bool IsLittleEndian => BitConverter.IsLittleEndian;
        public readonly bool IsCreated => m_Buffer != null;
        public readonly int Length => m_Length;
        public readonly bool HasFailedReads => m_Failed != 0;
        public readonly int GetBytesRead() => m_ReadByte + (m_BitIndex > 0 ? 1 : 0);
        public readonly int GetBitsRead() => m_ReadByte * 8 + m_BitIndex;
        public void SeekSet(int pos)
        {
            if (pos < 0 || pos > m_Length) { m_Failed = 1; return; }
            m_ReadByte = pos; m_BitIndex = 0;
        }
        public readonly byte* GetUnsafeReadOnlyPtr() => m_Buffer;

        void Align() { if (m_BitIndex > 0) { m_ReadByte++; m_BitIndex = 0; } }
        bool Take(int bytes)
        {
            Align();
            if (m_ReadByte + bytes <= m_Length) return true;
            m_Failed = 1;
            return false;
        }
        public uint ReadRawBits(int numbits)
        {
            if (numbits < 0 || numbits > 32) throw new ArgumentOutOfRangeException(nameof(numbits));
            if ((m_Length - m_ReadByte) * 8 - m_BitIndex < numbits) { m_Failed = 1; return 0; }
            uint value = 0; int shift = 0;
            while (numbits > 0)
            {
                int take = Math.Min(8 - m_BitIndex, numbits);
                uint part = (uint)(m_Buffer[m_ReadByte] >> m_BitIndex) & ((1u << take) - 1);
                value |= part << shift;
                shift += take; numbits -= take; m_BitIndex += take;
                if (m_BitIndex == 8) { m_ReadByte++; m_BitIndex = 0; }
            }
            return value;
        }
        T ReadRaw<T>() where T : unmanaged
        {
            if (!Take(sizeof(T))) return default;
            var v = Unsafe.ReadUnaligned<T>(m_Buffer + m_ReadByte);
            m_ReadByte += sizeof(T);
            return v;
        }
        public byte ReadByte() => ReadRaw<byte>();
        public sbyte ReadSByte() => ReadRaw<sbyte>();
        public short ReadShort() => ReadRaw<short>();
        public ushort ReadUShort() => ReadRaw<ushort>();
        public int ReadInt() => ReadRaw<int>();
        public uint ReadUInt() => ReadRaw<uint>();
        public long ReadLong() => ReadRaw<long>();
        public ulong ReadULong() => ReadRaw<ulong>();
        public float ReadFloat() => ReadRaw<float>();
        public double ReadDouble() => ReadRaw<double>();
        public short ReadShortNetworkByteOrder() => System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(ReadRaw<short>());
        public ushort ReadUShortNetworkByteOrder() => System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(ReadRaw<ushort>());
        public int ReadIntNetworkByteOrder() => System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(ReadRaw<int>());
        public uint ReadUIntNetworkByteOrder() => System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(ReadRaw<uint>());
        public void ReadBytes(Span<byte> data)
        {
            if (!Take(data.Length)) { data.Clear(); return; }
            new ReadOnlySpan<byte>(m_Buffer + m_ReadByte, data.Length).CopyTo(data);
            m_ReadByte += data.Length;
        }
        public void ReadBytes(NativeArray<byte> data) => ReadBytes(data.AsSpan());
        public void ReadBytesUnsafe(byte* data, int length) => ReadBytes(new Span<byte>(data, length));

        public uint ReadPackedUInt(in StreamCompressionModel model = default)
        {
            uint value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                uint b = ReadRawBits(8);
                if (m_Failed != 0) return 0;
                value |= (b & 0x7F) << shift;
                if ((b & 0x80) == 0) break;
            }
            return value;
        }
        public ulong ReadPackedULong(in StreamCompressionModel model = default)
        {
            ulong value = 0;
            for (int shift = 0; shift < 70; shift += 7)
            {
                uint b = ReadRawBits(8);
                if (m_Failed != 0) return 0;
                value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) break;
            }
            return value;
        }
        public int ReadPackedInt(in StreamCompressionModel model = default) { uint u = ReadPackedUInt(model); return (int)(u >> 1) ^ -(int)(u & 1); }
        public long ReadPackedLong(in StreamCompressionModel model = default) { ulong u = ReadPackedULong(model); return (long)(u >> 1) ^ -(long)(u & 1); }
        public uint ReadPackedUIntDelta(uint baseline, in StreamCompressionModel model = default) => unchecked(baseline + (uint)ReadPackedInt(model));
        public int ReadPackedIntDelta(int baseline, in StreamCompressionModel model = default) => unchecked(baseline + ReadPackedInt(model));
        public ulong ReadPackedULongDelta(ulong baseline, in StreamCompressionModel model = default) => unchecked(baseline + (ulong)ReadPackedLong(model));
        public long ReadPackedLongDelta(long baseline, in StreamCompressionModel model = default) => unchecked(baseline + ReadPackedLong(model));
        public float ReadPackedFloat(in StreamCompressionModel model = default) => ReadPackedFloatDelta(0f, model);
        public float ReadPackedFloatDelta(float baseline, in StreamCompressionModel model = default)
        {
            if (ReadRawBits(1) == 0) return baseline;
            return BitConverter.UInt32BitsToSingle(ReadRawBits(32));
        }
        public double ReadPackedDoubleDelta(double baseline, in StreamCompressionModel model = default)
        {
            if (ReadRawBits(1) == 0) return baseline;
            ulong lo = ReadRawBits(32), hi = ReadRawBits(32);
            return BitConverter.UInt64BitsToDouble(lo | (hi << 32));
        }

        T ReadFixed<T>() where T : struct
        {
            T r = default;
            int n = ReadUShort();
            if (n > FixedStringUtil.Cap<T>()) { m_Failed = 1; return r; }
            Span<byte> tmp = stackalloc byte[n];
            ReadBytes(tmp);
            if (m_Failed == 0) FixedStringUtil.Append(ref r, tmp);
            return r;
        }
        T ReadPackedFixedDelta<T>(T baseline, in StreamCompressionModel model) where T : struct
        {
            T r = default;
            var bl = FixedStringUtil.Bytes(ref baseline);
            int n = (int)ReadPackedUIntDelta((uint)bl.Length, model);
            if (n < 0 || n > FixedStringUtil.Cap<T>()) { m_Failed = 1; return r; }
            Span<byte> tmp = stackalloc byte[n];
            for (int i = 0; i < n; i++) tmp[i] = (byte)ReadPackedUIntDelta(i < bl.Length ? bl[i] : 0u, model);
            if (m_Failed == 0) FixedStringUtil.Append(ref r, tmp);
            return r;
        }
        public FixedString32Bytes ReadFixedString32() => ReadFixed<FixedString32Bytes>();
        public FixedString64Bytes ReadFixedString64() => ReadFixed<FixedString64Bytes>();
        public FixedString128Bytes ReadFixedString128() => ReadFixed<FixedString128Bytes>();
        public FixedString512Bytes ReadFixedString512() => ReadFixed<FixedString512Bytes>();
        public FixedString4096Bytes ReadFixedString4096() => ReadFixed<FixedString4096Bytes>();
        public FixedString32Bytes ReadPackedFixedString32Delta(FixedString32Bytes baseline, in StreamCompressionModel model) => ReadPackedFixedDelta(baseline, model);
        public FixedString64Bytes ReadPackedFixedString64Delta(FixedString64Bytes baseline, in StreamCompressionModel model) => ReadPackedFixedDelta(baseline, model);
        public FixedString128Bytes ReadPackedFixedString128Delta(FixedString128Bytes baseline, in StreamCompressionModel model) => ReadPackedFixedDelta(baseline, model);
        public FixedString512Bytes ReadPackedFixedString512Delta(FixedString512Bytes baseline, in StreamCompressionModel model) => ReadPackedFixedDelta(baseline, model);
        public FixedString4096Bytes ReadPackedFixedString4096Delta(FixedString4096Bytes baseline, in StreamCompressionModel model) => ReadPackedFixedDelta(baseline, model);
    }
}
