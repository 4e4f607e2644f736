// Stand-in for Unity.Collections: allocators, container attributes, NativeArray, NativeQueue.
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
        internal static void Free(int id)
        {
            if (id == 0 || !s_Items.TryRemove(id, out _)) throw new ObjectDisposedException("NativeContainer", "The native container has already been deallocated or was never allocated.");
            s_Temp.TryRemove(id, out _);
        }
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
        internal Allocator m_AllocatorLabel;

        /// <summary>
        /// The options argument is ignored, so elements start zeroed because new managed arrays are
        /// cleared, whereas Unity leaves UninitializedMemory contents undefined; Unity also rejects
        /// a T holding references, which this stub accepts into an unpinned managed array with
        /// m_Buffer left null.
        /// </summary>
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
        internal readonly T[] Managed => NativeTable.Get<T[]>(m_Id);

        public T this[int index]
        {
            readonly get => ElementAt(index);
            set => ElementAt(index) = value;
        }
        internal readonly ref T ElementAt(int index)
        {
            if ((uint)index >= (uint)m_Length) throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
            if (m_Buffer != null) return ref Unsafe.Add(ref Unsafe.AsRef<T>(m_Buffer), index);
            return ref Managed[index];
        }
        public void Dispose()
        {
            if (m_AllocatorLabel > Allocator.None && m_Id != 0) NativeTable.Free(m_Id);
            else if (!IsCreated) throw new ObjectDisposedException("NativeArray", "The NativeArray is not allocated.");
            this = default;
        }
        /// <summary>
        /// Disposes at once and hands back inputDeps, while Unity schedules the disposal to run
        /// after inputDeps and returns that job's handle.
        /// </summary>
        public JobHandle Dispose(JobHandle inputDeps) { Dispose(); return inputDeps; }
        public readonly T[] ToArray() { var a = new T[m_Length]; CopyTo(a); return a; }
        public void CopyFrom(T[] array) { if (array.Length != m_Length) throw new ArgumentException("Lengths differ"); for (int i = 0; i < m_Length; i++) this[i] = array[i]; }
        /// <summary>
        /// There is no length check here: a longer target keeps its extra elements and a shorter
        /// one fails with IndexOutOfRangeException, whereas Unity throws ArgumentException when the
        /// lengths differ.
        /// </summary>
        public readonly void CopyTo(T[] array) { for (int i = 0; i < m_Length; i++) array[i] = this[i]; }
        public static void Copy(NativeArray<T> src, NativeArray<T> dst) { if (src.Length != dst.Length) throw new ArgumentException("Lengths differ"); Copy(src, 0, dst, 0, src.Length); }
        /// <summary>
        /// Ranges are not checked first, so a bad index shows up as IndexOutOfRangeException, and a
        /// destination overrun leaves the earlier elements written; Unity checks the ranges first
        /// and throws ArgumentOutOfRangeException.
        /// </summary>
        public static void Copy(NativeArray<T> src, int srcIndex, NativeArray<T> dst, int dstIndex, int length)
        {
            var tmp = new T[length];
            for (int i = 0; i < length; i++) tmp[i] = src[srcIndex + i];
            for (int i = 0; i < length; i++) dst[dstIndex + i] = tmp[i];
        }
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
        public readonly bool Equals(NativeArray<T> o) => m_Buffer == o.m_Buffer && m_Id == o.m_Id && m_Length == o.m_Length;
        public override readonly bool Equals(object o) => o is NativeArray<T> a && Equals(a);
        public override readonly int GetHashCode() => HashCode.Combine((IntPtr)m_Buffer, m_Id, m_Length);
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct NativeQueue<T> : IDisposable where T : struct
    {
        internal int m_Id;
        public NativeQueue(Allocator allocator) { m_Id = NativeTable.Add(new Queue<T>(), allocator); }
        internal readonly Queue<T> Q => NativeTable.Get<Queue<T>>(m_Id);
        public readonly void Enqueue(T value) { var q = Q; lock (q) q.Enqueue(value); }
        public readonly bool TryDequeue(out T item) { var q = Q; lock (q) return q.TryDequeue(out item); }
        public void Dispose() { NativeTable.Free(m_Id); this = default; }
    }
}
