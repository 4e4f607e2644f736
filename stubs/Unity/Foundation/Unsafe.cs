// Stand-in for Unity.Collections.LowLevel.Unsafe: UnsafeUtility, UnsafeList, NativeArray/NativeList pointer access.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SUnsafe = System.Runtime.CompilerServices.Unsafe;

namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe partial class UnsafeUtility
    {
        static readonly ConcurrentDictionary<Type, int> s_Sizes = new ConcurrentDictionary<Type, int>();
        static readonly MethodInfo s_SizeOf = typeof(SUnsafe).GetMethod(nameof(SUnsafe.SizeOf));
        public static int SizeOf<T>() => SUnsafe.SizeOf<T>();
        public static int SizeOf(Type type) => s_Sizes.GetOrAdd(type, t => (int)s_SizeOf.MakeGenericMethod(t).Invoke(null, null));
        public static int AlignOf<T>() where T : struct { int s = SUnsafe.SizeOf<T>(); return s >= 8 ? 8 : s >= 4 ? 4 : s >= 2 ? 2 : 1; }
        public static bool IsUnmanaged<T>() => !RuntimeHelpers.IsReferenceOrContainsReferences<T>();
        public static bool IsUnmanaged(Type type) => type.IsValueType && !(bool)typeof(RuntimeHelpers).GetMethod(nameof(RuntimeHelpers.IsReferenceOrContainsReferences)).MakeGenericMethod(type).Invoke(null, null);
        public static bool IsBlittable<T>() where T : struct => IsUnmanaged<T>();
        public static bool IsBlittable(Type type) => IsUnmanaged(type);
        public static void* Malloc(long size, int alignment, Allocator allocator) => NativeMemory.AlignedAlloc((nuint)Math.Max(size, 1), (nuint)Math.Max(alignment, 1));
        public static void Free(void* memory, Allocator allocator) { if (memory != null) NativeMemory.AlignedFree(memory); }
        public static void MemCpy(void* destination, void* source, long size) => Buffer.MemoryCopy(source, destination, size, size);
        public static void MemMove(void* destination, void* source, long size) => Buffer.MemoryCopy(source, destination, size, size);
        public static void MemCpyReplicate(void* destination, void* source, int size, int count) { for (int i = 0; i < count; i++) MemCpy((byte*)destination + (long)i * size, source, size); }
        public static void MemCpyStride(void* destination, int destinationStride, void* source, int sourceStride, int elementSize, int count)
        { for (int i = 0; i < count; i++) MemCpy((byte*)destination + (long)i * destinationStride, (byte*)source + (long)i * sourceStride, elementSize); }
        public static void MemSet(void* destination, byte value, long size) => new Span<byte>(destination, checked((int)size)).Fill(value);
        public static void MemClear(void* destination, long size) => new Span<byte>(destination, checked((int)size)).Clear();
        public static int MemCmp(void* ptr1, void* ptr2, long size) => new ReadOnlySpan<byte>(ptr1, checked((int)size)).SequenceCompareTo(new ReadOnlySpan<byte>(ptr2, checked((int)size)));
        public static void* AddressOf<T>(ref T output) where T : struct => SUnsafe.AsPointer(ref output);
        public static ref T AsRef<T>(void* ptr) where T : struct => ref SUnsafe.AsRef<T>(ptr);
        public static ref T As<U, T>(ref U from) => ref SUnsafe.As<U, T>(ref from);
        public static ref T ArrayElementAsRef<T>(void* ptr, int index) where T : struct => ref SUnsafe.Add(ref SUnsafe.AsRef<T>(ptr), index);
        public static T ReadArrayElement<T>(void* source, long index) => SUnsafe.ReadUnaligned<T>((byte*)source + index * SUnsafe.SizeOf<T>());
        public static T ReadArrayElementWithStride<T>(void* source, int index, int stride) => SUnsafe.ReadUnaligned<T>((byte*)source + (long)index * stride);
        public static void WriteArrayElement<T>(void* destination, long index, T value) => SUnsafe.WriteUnaligned((byte*)destination + index * SUnsafe.SizeOf<T>(), value);
        public static void WriteArrayElementWithStride<T>(void* destination, int index, int stride, T value) => SUnsafe.WriteUnaligned((byte*)destination + (long)index * stride, value);
        public static void CopyPtrToStructure<T>(void* ptr, out T output) where T : struct => output = SUnsafe.ReadUnaligned<T>(ptr);
        public static void CopyStructureToPtr<T>(ref T input, void* ptr) where T : struct => SUnsafe.WriteUnaligned(ptr, input);
        public static int EnumToInt<T>(T enumValue) where T : struct, IConvertible => enumValue.ToInt32(null);
        public static bool IsNativeContainerType<T>() => typeof(T).GetCustomAttribute<NativeContainerAttribute>() != null;
    }

    public static unsafe partial class NativeArrayUnsafeUtility
    {
        public static NativeArray<T> ConvertExistingDataToNativeArray<T>(void* dataPointer, int length, Allocator allocator) where T : struct => new NativeArray<T>(dataPointer, length);
        public static void* GetUnsafePtr<T>(this NativeArray<T> nativeArray) where T : struct => Ptr(nativeArray);
        public static void* GetUnsafeReadOnlyPtr<T>(this NativeArray<T> nativeArray) where T : struct => Ptr(nativeArray);
        public static void* GetUnsafeBufferPointerWithoutChecks<T>(NativeArray<T> nativeArray) where T : struct => Ptr(nativeArray);
        static void* Ptr<T>(NativeArray<T> a) where T : struct
        {
            if (a.m_Buffer == null && a.IsCreated) throw new InvalidOperationException($"NativeArray<{typeof(T).Name}> holds managed references and has no pointer");
            return a.m_Buffer;
        }
    }

    public static unsafe partial class NativeListUnsafeUtility
    {
        public static void* GetUnsafePtr<T>(this NativeList<T> list) where T : unmanaged => list.AsArray().m_Buffer;
        public static void* GetUnsafeReadOnlyPtr<T>(this NativeList<T> list) where T : unmanaged => list.AsArray().m_Buffer;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe partial struct UnsafeList<T> : IDisposable where T : unmanaged
    {
        public T* Ptr;
        public int m_length;
        public int m_capacity;
        public Allocator Allocator;
        public UnsafeList(T* ptr, int length) { Ptr = ptr; m_length = length; m_capacity = length; Allocator = Allocator.None; }
        public UnsafeList(int initialCapacity, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.UninitializedMemory)
        {
            Ptr = null; m_length = 0; m_capacity = 0; Allocator = allocator;
            SetCapacity(Math.Max(initialCapacity, 1));
        }
        public readonly bool IsCreated => Ptr != null;
        public readonly bool IsEmpty => m_length == 0;
        public int Length { readonly get => m_length; set { if (value > m_capacity) SetCapacity(value); if (value > m_length) new Span<T>(Ptr + m_length, value - m_length).Clear(); m_length = value; } }
        public int Capacity { readonly get => m_capacity; set => SetCapacity(value); }
        public T this[int index]
        {
            readonly get { if ((uint)index >= (uint)m_length) throw new IndexOutOfRangeException(); return Ptr[index]; }
            set { if ((uint)index >= (uint)m_length) throw new IndexOutOfRangeException(); Ptr[index] = value; }
        }
        public readonly ref T ElementAt(int index) { if ((uint)index >= (uint)m_length) throw new IndexOutOfRangeException(); return ref Ptr[index]; }
        public void SetCapacity(int capacity)
        {
            if (capacity < m_length) capacity = m_length;
            if (capacity == m_capacity && Ptr != null) return;
            if (Allocator <= Allocator.None) throw new InvalidOperationException("This UnsafeList does not own its memory");
            Ptr = (T*)NativeMemory.Realloc(Ptr, (nuint)(Math.Max(capacity, 1) * sizeof(T)));
            m_capacity = capacity;
        }
        public void Resize(int length, NativeArrayOptions options = NativeArrayOptions.UninitializedMemory) => Length = length;
        public void Add(in T value) { if (m_length == m_capacity) SetCapacity(Math.Max(m_capacity * 2, 4)); Ptr[m_length++] = value; }
        public void AddNoResize(T value) { if (m_length >= m_capacity) throw new InvalidOperationException("No capacity left"); Ptr[m_length++] = value; }
        public void RemoveAtSwapBack(int index) { ElementAt(index); Ptr[index] = Ptr[--m_length]; }
        public void Clear() => m_length = 0;
        public void Dispose()
        {
            if (Allocator > Allocator.None && Ptr != null) NativeMemory.Free(Ptr);
            Ptr = null; m_length = m_capacity = 0;
        }
    }
}
