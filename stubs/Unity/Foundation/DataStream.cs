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
        /// <summary>
        /// The default model here is an empty struct with no tables, unlike Unity's, which carries
        /// the bucket code tables used for packing.
        /// </summary>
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
        public readonly int Length => m_Length + (m_BitIndex > 0 ? 1 : 0);
        public readonly int LengthInBits => m_Length * 8 + m_BitIndex;
        public readonly bool HasFailedWrites => m_Failed != 0;
        public readonly NativeArray<byte> AsNativeArray() => new NativeArray<byte>(m_Buffer, Length);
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
        public bool WriteInt(int value) => WriteRaw(value);
        public bool WriteUInt(uint value) => WriteRaw(value);
        public bool WriteFloat(float value) => WriteRaw(value);

        /// <summary>
        /// The model argument is ignored, so every model yields the same bytes; in Unity the
        /// model's codes decide how each value is packed.
        /// </summary>
        public bool WritePackedUInt(uint value, in StreamCompressionModel model = default)
        {
            while (value >= 0x80) { if (!WriteRawBits((value & 0x7F) | 0x80, 8)) return false; value >>= 7; }
            return WriteRawBits(value, 8);
        }
        public bool WritePackedInt(int value, in StreamCompressionModel model = default) => WritePackedUInt((uint)((value << 1) ^ (value >> 31)), model);
        public bool WritePackedUIntDelta(uint value, uint baseline, in StreamCompressionModel model = default) => WritePackedInt(unchecked((int)(value - baseline)), model);
        public bool WritePackedIntDelta(int value, int baseline, in StreamCompressionModel model = default) => WritePackedInt(unchecked(value - baseline), model);
        public bool WritePackedFloatDelta(float value, float baseline, in StreamCompressionModel model = default)
        {
            uint v = BitConverter.SingleToUInt32Bits(value);
            if (v == BitConverter.SingleToUInt32Bits(baseline)) return WriteRawBits(0, 1);
            return WriteRawBits(1, 1) && WriteRawBits(v, 32);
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
        public bool WritePackedFixedString128Delta(FixedString128Bytes str, FixedString128Bytes baseline, in StreamCompressionModel model) => WritePackedFixedDelta(str, baseline, model);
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
        public readonly bool HasFailedReads => m_Failed != 0;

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
        public int ReadInt() => ReadRaw<int>();
        public uint ReadUInt() => ReadRaw<uint>();
        public float ReadFloat() => ReadRaw<float>();

        /// <summary>
        /// Also ignores the model and reads at most five 8-bit groups, so it decodes only what
        /// WritePackedUInt above writes, not streams packed with Unity's model-based codes.
        /// </summary>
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
        public int ReadPackedInt(in StreamCompressionModel model = default) { uint u = ReadPackedUInt(model); return (int)(u >> 1) ^ -(int)(u & 1); }
        public uint ReadPackedUIntDelta(uint baseline, in StreamCompressionModel model = default) => unchecked(baseline + (uint)ReadPackedInt(model));
        public int ReadPackedIntDelta(int baseline, in StreamCompressionModel model = default) => unchecked(baseline + ReadPackedInt(model));
        public float ReadPackedFloatDelta(float baseline, in StreamCompressionModel model = default)
        {
            if (ReadRawBits(1) == 0) return baseline;
            return BitConverter.UInt32BitsToSingle(ReadRawBits(32));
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
        public FixedString128Bytes ReadPackedFixedString128Delta(FixedString128Bytes baseline, in StreamCompressionModel model) => ReadPackedFixedDelta(baseline, model);
    }
}
