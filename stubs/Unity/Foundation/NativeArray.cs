// Stand-in for Unity.Collections: allocators, container attributes, NativeArray, NativeList, NativeReference, NativeQueue.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Unity.Jobs;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4, AudioKernel = 5, Domain = 6, FirstUserIndex = 64 }
    public enum NativeArrayOptions { UninitializedMemory = 0, ClearMemory = 1 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)] public sealed class ReadOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)] public sealed class WriteOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class DeallocateOnJobCompletionAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class NativeFixedLengthAttribute : Attribute { public NativeFixedLengthAttribute(int fixedLength) { FixedLength = fixedLength; } public int FixedLength; }
    [AttributeUsage(AttributeTargets.Struct)] public sealed class NativeContainerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)] public sealed class GenerateTestsForBurstCompatibilityAttribute : Attribute { public Type[] GenericTypeArguments { get; set; } public string RequiredUnityDefine; }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)] public sealed class ExcludeFromBurstCompatTestingAttribute : Attribute { public ExcludeFromBurstCompatTestingAttribute(string reason) { Reason = reason; } public string Reason { get; set; } }

    // Registry of the managed objects behind native containers. A container struct holds only an id,
    // so it stays unmanaged (it can live in components) and copies share the same storage, as in the engine.
    internal static class NativeTable
    {
        static readonly ConcurrentDictionary<int, object> s_Items = new ConcurrentDictionary<int, object>();
        static readonly ConcurrentDictionary<int, int> s_Temp = new ConcurrentDictionary<int, int>();
        static int s_Next;
        static bool s_Hooked;
        internal static int Add(object o, Allocator allocator)
        {
            if (allocator <= Allocator.None) throw new ArgumentException($"Allocator {allocator} cannot allocate", nameof(allocator));
            int id = Interlocked.Increment(ref s_Next);
            s_Items[id] = o;
            if (allocator == Allocator.Temp)
            {
                s_Temp[id] = Environment.CurrentManagedThreadId;
                if (!s_Hooked) { s_Hooked = true; UnityEngine.PlayerLoop.AfterFrame += ReleaseTempAllocations; }
            }
            return id;
        }
        internal static T Get<T>(int id) where T : class
        {
            if (id != 0 && s_Items.TryGetValue(id, out var o)) return (T)o;
            throw new ObjectDisposedException(typeof(T).Name, id == 0 ? "The native container has not been allocated." : "The native container has been deallocated.");
        }
        internal static bool Contains(int id) => id != 0 && s_Items.ContainsKey(id);
        internal static void Free(int id)
        {
            if (id == 0 || !s_Items.TryRemove(id, out _)) throw new ObjectDisposedException("NativeContainer", "The native container has already been deallocated or was never allocated.");
            s_Temp.TryRemove(id, out _);
        }
        internal static int LiveCount => s_Items.Count;
        // Frees the Allocator.Temp containers the calling thread made and did not dispose (the engine frees
        // Temp memory at frame end); the player loop calls it after each frame.
        internal static void ReleaseTempAllocations()
        {
            int thread = Environment.CurrentManagedThreadId;
            foreach (var kv in s_Temp) if (kv.Value == thread) { s_Temp.TryRemove(kv.Key, out _); s_Items.TryRemove(kv.Key, out _); }
        }
        internal static void ResetStatics() => s_Hooked = false;
        internal static bool IsUnmanaged<T>() => !RuntimeHelpers.IsReferenceOrContainsReferences<T>();
        internal static T[] NewArray<T>(int length) => IsUnmanaged<T>() ? GC.AllocateArray<T>(Math.Max(length, 1), pinned: true) : new T[Math.Max(length, 1)];
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe partial struct NativeArray<T> : IDisposable, IEnumerable<T>, IEquatable<NativeArray<T>> where T : struct
    {
        internal void* m_Buffer;
        internal int m_Length;
        internal int m_Id;
        internal int m_Offset;
        internal Allocator m_AllocatorLabel;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            var arr = NativeTable.NewArray<T>(length);
            this = default;
            m_Length = length;
            m_AllocatorLabel = allocator;
            m_Id = NativeTable.Add(arr, allocator);
            if (NativeTable.IsUnmanaged<T>()) m_Buffer = Unsafe.AsPointer(ref MemoryMarshal.GetArrayDataReference(arr));
        }
        public NativeArray(T[] array, Allocator allocator) : this(array.Length, allocator) { CopyFrom(array); }
        public NativeArray(NativeArray<T> array, Allocator allocator) : this(array.Length, allocator) { Copy(array, this); }
        internal NativeArray(void* buffer, int length) { this = default; m_Buffer = buffer; m_Length = length; m_AllocatorLabel = Allocator.None; }

        public readonly int Length => m_Length;
        public readonly bool IsCreated => m_Buffer != null || m_Id != 0;
        internal readonly T[] Managed => NativeTable.Get<object>(m_Id) switch { T[] a => a, NativeListData<T> l => l.Items, var o => throw new InvalidCastException(o.GetType().Name) };

        public T this[int index]
        {
            readonly get => ElementAt(index);
            set => ElementAt(index) = value;
        }
        internal readonly ref T ElementAt(int index)
        {
            if ((uint)index >= (uint)m_Length) throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
            if (m_Buffer != null) return ref Unsafe.Add(ref Unsafe.AsRef<T>(m_Buffer), index);
            return ref Managed[m_Offset + index];
        }
        public void Dispose()
        {
            if (m_AllocatorLabel > Allocator.None && m_Id != 0) NativeTable.Free(m_Id);
            else if (!IsCreated) throw new ObjectDisposedException("NativeArray", "The NativeArray is not allocated.");
            this = default;
        }
        public JobHandle Dispose(JobHandle inputDeps) { Dispose(); return inputDeps; }
        public readonly T[] ToArray() { var a = new T[m_Length]; CopyTo(a); return a; }
        public void CopyFrom(T[] array) { if (array.Length != m_Length) throw new ArgumentException("Lengths differ"); for (int i = 0; i < m_Length; i++) this[i] = array[i]; }
        public void CopyFrom(NativeArray<T> array) => Copy(array, this);
        public readonly void CopyTo(T[] array) { for (int i = 0; i < m_Length; i++) array[i] = this[i]; }
        public readonly void CopyTo(NativeArray<T> array) => Copy(this, array);
        public static void Copy(NativeArray<T> src, NativeArray<T> dst) { if (src.Length != dst.Length) throw new ArgumentException("Lengths differ"); Copy(src, 0, dst, 0, src.Length); }
        public static void Copy(NativeArray<T> src, NativeArray<T> dst, int length) => Copy(src, 0, dst, 0, length);
        public static void Copy(NativeArray<T> src, int srcIndex, NativeArray<T> dst, int dstIndex, int length)
        {
            var tmp = new T[length];
            for (int i = 0; i < length; i++) tmp[i] = src[srcIndex + i];
            for (int i = 0; i < length; i++) dst[dstIndex + i] = tmp[i];
        }
        public static void Copy(T[] src, NativeArray<T> dst) { for (int i = 0; i < src.Length; i++) dst[i] = src[i]; }
        public static void Copy(NativeArray<T> src, T[] dst) { for (int i = 0; i < src.Length; i++) dst[i] = src[i]; }
        public readonly NativeArray<T> GetSubArray(int start, int length)
        {
            if (start < 0 || length < 0 || start + length > m_Length) throw new ArgumentOutOfRangeException(nameof(start));
            var r = this;
            r.m_Length = length;
            r.m_AllocatorLabel = Allocator.None;
            if (m_Buffer != null) { r.m_Buffer = (byte*)m_Buffer + (long)start * Unsafe.SizeOf<T>(); r.m_Id = 0; }
            else r.m_Offset = m_Offset + start;
            return r;
        }
        public readonly NativeArray<U> Reinterpret<U>() where U : struct => Reinterpret<U>(Unsafe.SizeOf<T>());
        public readonly NativeArray<U> Reinterpret<U>(int expectedTypeSize) where U : struct
        {
            if (m_Buffer == null) throw new InvalidOperationException("Reinterpret needs an unmanaged element type");
            long bytes = (long)m_Length * expectedTypeSize;
            if (bytes % Unsafe.SizeOf<U>() != 0) throw new InvalidOperationException("Sizes do not divide");
            return new NativeArray<U>(m_Buffer, (int)(bytes / Unsafe.SizeOf<U>()));
        }
        public readonly NativeArray<T> AsReadOnly() => this;
        public readonly Span<T> AsSpan() => m_Buffer != null ? new Span<T>(m_Buffer, m_Length) : new Span<T>(Managed, m_Offset, m_Length);
        public readonly Enumerator GetEnumerator() => new Enumerator(this);
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public struct Enumerator : IEnumerator<T>
        {
            NativeArray<T> m_Array; int m_Index;
            public Enumerator(NativeArray<T> array) { m_Array = array; m_Index = -1; }
            public bool MoveNext() => ++m_Index < m_Array.Length;
            public void Reset() => m_Index = -1;
            public T Current => m_Array[m_Index];
            object IEnumerator.Current => Current;
            public void Dispose() { }
        }
        public readonly bool Equals(NativeArray<T> o) => m_Buffer == o.m_Buffer && m_Id == o.m_Id && m_Length == o.m_Length && m_Offset == o.m_Offset;
        public override readonly bool Equals(object o) => o is NativeArray<T> a && Equals(a);
        public override readonly int GetHashCode() => HashCode.Combine((IntPtr)m_Buffer, m_Id, m_Length, m_Offset);
        public static bool operator ==(NativeArray<T> a, NativeArray<T> b) => a.Equals(b);
        public static bool operator !=(NativeArray<T> a, NativeArray<T> b) => !a.Equals(b);
    }

    internal sealed class NativeListData<T>
    {
        public T[] Items;
        public int Length;
        public NativeListData(int capacity) { Items = NativeTable.NewArray<T>(capacity); }
        public void EnsureCapacity(int n)
        {
            if (n <= Items.Length) return;
            var a = NativeTable.NewArray<T>(Math.Max(n, Items.Length * 2));
            Array.Copy(Items, a, Length);
            Items = a;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe partial struct NativeList<T> : IDisposable, IEnumerable<T> where T : struct
    {
        internal int m_Id;
        internal Allocator m_Allocator;
        public NativeList(Allocator allocator) : this(1, allocator) { }
        public NativeList(int initialCapacity, Allocator allocator) { m_Allocator = allocator; m_Id = NativeTable.Add(new NativeListData<T>(initialCapacity), allocator); }
        internal readonly NativeListData<T> Data => NativeTable.Get<NativeListData<T>>(m_Id);
        public readonly bool IsCreated => m_Id != 0;
        public readonly bool IsEmpty => Data.Length == 0;
        public int Length
        {
            readonly get => Data.Length;
            set { var d = Data; d.EnsureCapacity(value); if (value < d.Length) Array.Clear(d.Items, value, d.Length - value); d.Length = value; }
        }
        public int Capacity { readonly get => Data.Items.Length; set => Data.EnsureCapacity(value); }
        public T this[int index] { readonly get => ElementAt(index); set => ElementAt(index) = value; }
        public readonly ref T ElementAt(int index)
        {
            var d = Data;
            if ((uint)index >= (uint)d.Length) throw new IndexOutOfRangeException($"Index {index} is out of range in NativeList of '{d.Length}' Length.");
            return ref d.Items[index];
        }
        public readonly void Add(in T value) { var d = Data; d.EnsureCapacity(d.Length + 1); d.Items[d.Length++] = value; }
        public readonly void AddNoResize(T value) => Add(value);
        public readonly void AddRange(NativeArray<T> array) { for (int i = 0; i < array.Length; i++) Add(array[i]); }
        public readonly void AddRangeNoResize(NativeList<T> list) { for (int i = 0; i < list.Length; i++) Add(list[i]); }
        public readonly void Insert(int index, T value) { var d = Data; if ((uint)index > (uint)d.Length) throw new IndexOutOfRangeException(); d.EnsureCapacity(d.Length + 1); Array.Copy(d.Items, index, d.Items, index + 1, d.Length - index); d.Items[index] = value; d.Length++; }
        public readonly void RemoveAt(int index) { var d = Data; ElementAt(index); Array.Copy(d.Items, index + 1, d.Items, index, d.Length - index - 1); d.Items[--d.Length] = default; }
        public readonly void RemoveAtSwapBack(int index) { var d = Data; ElementAt(index); d.Items[index] = d.Items[d.Length - 1]; d.Items[--d.Length] = default; }
        public readonly void RemoveRange(int index, int count) { var d = Data; if (index < 0 || count < 0 || index + count > d.Length) throw new ArgumentOutOfRangeException(nameof(index)); Array.Copy(d.Items, index + count, d.Items, index, d.Length - index - count); Array.Clear(d.Items, d.Length - count, count); d.Length -= count; }
        public readonly void Clear() { var d = Data; Array.Clear(d.Items, 0, d.Length); d.Length = 0; }
        public void Resize(int length, NativeArrayOptions options) => Length = length;
        public void ResizeUninitialized(int length) => Length = length;
        public void SetCapacity(int capacity) => Capacity = capacity;
        public readonly NativeArray<T> AsArray()
        {
            var d = Data;
            if (NativeTable.IsUnmanaged<T>()) return new NativeArray<T>(Unsafe.AsPointer(ref MemoryMarshal.GetArrayDataReference(d.Items)), d.Length);
            return new NativeArray<T> { m_Id = m_Id, m_Length = d.Length, m_AllocatorLabel = Allocator.None };
        }
        public readonly NativeArray<T> AsDeferredJobArray() => AsArray();
        public readonly NativeArray<T> ToArray(Allocator allocator) => new NativeArray<T>(AsArray(), allocator);
        public readonly void CopyFrom(NativeArray<T> array) { var d = Data; d.Length = 0; AddRange(array); }
        public void Dispose() { NativeTable.Free(m_Id); this = default; }
        public JobHandle Dispose(JobHandle inputDeps) { Dispose(); return inputDeps; }
        public static implicit operator NativeArray<T>(NativeList<T> list) => list.AsArray();
        public readonly NativeArray<T>.Enumerator GetEnumerator() => AsArray().GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public readonly ParallelWriter AsParallelWriter() => new ParallelWriter { m_List = this };
        public struct ParallelWriter
        {
            internal NativeList<T> m_List;
            public void AddNoResize(T value) { lock (m_List.Data) m_List.Add(value); }
        }
    }

    public static partial class NativeArrayExtensions
    {
        public static bool Contains<T, U>(this NativeArray<T> array, U value) where T : struct, IEquatable<U> => IndexOf<T, U>(array, value) >= 0;
        public static int IndexOf<T, U>(this NativeArray<T> array, U value) where T : struct, IEquatable<U> { for (int i = 0; i < array.Length; i++) if (array[i].Equals(value)) return i; return -1; }
        public static bool Contains<T, U>(this NativeList<T> list, U value) where T : struct, IEquatable<U> => IndexOf<T, U>(list, value) >= 0;
        public static int IndexOf<T, U>(this NativeList<T> list, U value) where T : struct, IEquatable<U> { for (int i = 0; i < list.Length; i++) if (list[i].Equals(value)) return i; return -1; }
        public static void Sort<T>(this NativeArray<T> array) where T : struct, IComparable<T> => array.AsSpan().Sort();
        public static void Sort<T, U>(this NativeArray<T> array, U comparer) where T : struct where U : IComparer<T> => array.AsSpan().Sort(comparer);
        public static void Sort<T>(this NativeList<T> list) where T : struct, IComparable<T> => list.AsArray().Sort();
    }

    public static partial class CollectionHelper
    {
        public static NativeArray<T> CreateNativeArray<T>(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) where T : struct => new NativeArray<T>(length, allocator, options);
        public static int Align(int size, int alignmentPowerOfTwo) => (size + alignmentPowerOfTwo - 1) & ~(alignmentPowerOfTwo - 1);
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct NativeReference<T> : IDisposable where T : struct
    {
        internal int m_Id;
        public NativeReference(Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { m_Id = NativeTable.Add(new T[1], allocator); }
        public NativeReference(T value, Allocator allocator) : this(allocator) { Value = value; }
        public readonly bool IsCreated => m_Id != 0;
        public T Value { readonly get => NativeTable.Get<T[]>(m_Id)[0]; set => NativeTable.Get<T[]>(m_Id)[0] = value; }
        public void Dispose() { NativeTable.Free(m_Id); this = default; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct NativeQueue<T> : IDisposable where T : struct
    {
        internal int m_Id;
        public NativeQueue(Allocator allocator) { m_Id = NativeTable.Add(new Queue<T>(), allocator); }
        internal readonly Queue<T> Q => NativeTable.Get<Queue<T>>(m_Id);
        public readonly bool IsCreated => m_Id != 0;
        public readonly int Count => Q.Count;
        public readonly bool IsEmpty() => Q.Count == 0;
        public readonly void Enqueue(T value) { var q = Q; lock (q) q.Enqueue(value); }
        public readonly T Dequeue() { var q = Q; lock (q) return q.Dequeue(); }
        public readonly bool TryDequeue(out T item) { var q = Q; lock (q) return q.TryDequeue(out item); }
        public readonly T Peek() => Q.Peek();
        public readonly void Clear() => Q.Clear();
        public readonly NativeArray<T> ToArray(Allocator allocator) => new NativeArray<T>(Q.ToArray(), allocator);
        public void Dispose() { NativeTable.Free(m_Id); this = default; }
        public readonly ParallelWriter AsParallelWriter() => new ParallelWriter { m_Queue = this };
        public struct ParallelWriter { internal NativeQueue<T> m_Queue; public void Enqueue(T value) => m_Queue.Enqueue(value); }
    }
}
