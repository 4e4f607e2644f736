// Stand-in for Unity.Collections hash maps: NativeHashMap, NativeParallelHashMap, NativeParallelMultiHashMap.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Jobs;

namespace Unity.Collections
{
    public partial struct KVPair<TKey, TValue> where TKey : struct where TValue : struct
    {
        internal TKey m_Key; internal TValue m_Value;
        public TValue Value => m_Value;
        public override string ToString() => $"{m_Key}: {m_Value}";
    }

    public partial struct NativeKeyValueArrays<TKey, TValue> : IDisposable where TKey : struct where TValue : struct
    {
        public NativeArray<TKey> Keys;
        public NativeArray<TValue> Values;
        public NativeKeyValueArrays(int length, Allocator allocator, NativeArrayOptions options) { Keys = new NativeArray<TKey>(length, allocator, options); Values = new NativeArray<TValue>(length, allocator, options); }
        public readonly int Length => Keys.Length;
        public void Dispose() { Keys.Dispose(); Values.Dispose(); }
        /// <summary>
        /// Disposes both arrays at once and returns inputDeps unchanged, unlike Unity, which
        /// schedules the disposal as a job after inputDeps.
        /// </summary>
        public JobHandle Dispose(JobHandle inputDeps) { Dispose(); return inputDeps; }
    }

    internal sealed class HashMapData<TKey, TValue> where TKey : struct where TValue : struct
    {
        public readonly Dictionary<TKey, TValue> Map;
        public int Capacity;
        public HashMapData(int capacity) { Map = new Dictionary<TKey, TValue>(Math.Max(capacity, 0)); Capacity = capacity; }
        public bool TryAdd(TKey k, TValue v) { lock (this) { if (!Map.TryAdd(k, v)) return false; if (Map.Count > Capacity) Capacity = Map.Count; return true; } }
        public void Set(TKey k, TValue v) { lock (this) { Map[k] = v; if (Map.Count > Capacity) Capacity = Map.Count; } }
    }

    internal static class HashMapOps
    {
        internal static NativeKeyValueArrays<TKey, TValue> Both<TKey, TValue>(Dictionary<TKey, TValue> map, Allocator a) where TKey : struct where TValue : struct
        {
            var r = new NativeKeyValueArrays<TKey, TValue>(map.Count, a, NativeArrayOptions.ClearMemory);
            int i = 0;
            foreach (var kv in map) { r.Keys[i] = kv.Key; r.Values[i] = kv.Value; i++; }
            return r;
        }
        internal static IEnumerator<KVPair<TKey, TValue>> Enumerate<TKey, TValue>(Dictionary<TKey, TValue> map) where TKey : struct where TValue : struct
        {
            var copy = new List<KeyValuePair<TKey, TValue>>(map);
            foreach (var kv in copy) yield return new KVPair<TKey, TValue> { m_Key = kv.Key, m_Value = kv.Value };
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct NativeHashMap<TKey, TValue> : IDisposable, IEnumerable<KVPair<TKey, TValue>> where TKey : struct where TValue : struct
    {
        internal int m_Id;
        public NativeHashMap(int initialCapacity, Allocator allocator) { m_Id = NativeTable.Add(new HashMapData<TKey, TValue>(initialCapacity), allocator); }
        internal readonly HashMapData<TKey, TValue> Data => NativeTable.Get<HashMapData<TKey, TValue>>(m_Id);
        public readonly bool IsCreated => m_Id != 0;
        public TValue this[TKey key]
        {
            readonly get => Data.Map.TryGetValue(key, out var v) ? v : throw new ArgumentException($"Key: {key} is not present.");
            set => Data.Set(key, value);
        }
        public readonly void Add(TKey key, TValue item) { if (!Data.TryAdd(key, item)) throw new ArgumentException($"An item with the same key has already been added: {key}"); }
        public readonly bool Remove(TKey key) { var d = Data; lock (d) return d.Map.Remove(key); }
        public readonly bool TryGetValue(TKey key, out TValue item) => Data.Map.TryGetValue(key, out item);
        public readonly bool ContainsKey(TKey key) => Data.Map.ContainsKey(key);
        public readonly NativeKeyValueArrays<TKey, TValue> GetKeyValueArrays(Allocator allocator) => HashMapOps.Both(Data.Map, allocator);
        public void Dispose() { NativeTable.Free(m_Id); this = default; }
        public JobHandle Dispose(JobHandle inputDeps) { Dispose(); return inputDeps; }
        public readonly IEnumerator<KVPair<TKey, TValue>> GetEnumerator() => HashMapOps.Enumerate(Data.Map);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct NativeParallelHashMap<TKey, TValue> : IDisposable, IEnumerable<KVPair<TKey, TValue>> where TKey : struct where TValue : struct
    {
        internal int m_Id;
        public NativeParallelHashMap(int capacity, Allocator allocator) { m_Id = NativeTable.Add(new HashMapData<TKey, TValue>(capacity), allocator); }
        internal readonly HashMapData<TKey, TValue> Data => NativeTable.Get<HashMapData<TKey, TValue>>(m_Id);
        public readonly void Clear() => Data.Map.Clear();
        public void Dispose() { NativeTable.Free(m_Id); this = default; }
        public JobHandle Dispose(JobHandle inputDeps) { Dispose(); return inputDeps; }
        public readonly IEnumerator<KVPair<TKey, TValue>> GetEnumerator() => HashMapOps.Enumerate(Data.Map);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public readonly ParallelWriter AsParallelWriter() => new ParallelWriter { m_Id = m_Id };
        public struct ParallelWriter
        {
            internal int m_Id;
            /// <summary>
            /// HashMapData.TryAdd raises Capacity to the new count instead of failing, so a
            /// parallel writer never runs out of room in this stub; Unity's parallel writer cannot
            /// grow the map and throws once the capacity is used up.
            /// </summary>
            public readonly bool TryAdd(TKey key, TValue item) => NativeTable.Get<HashMapData<TKey, TValue>>(m_Id).TryAdd(key, item);
        }
    }

    public partial struct NativeParallelMultiHashMapIterator<TKey> where TKey : struct
    {
        internal TKey key;
        internal int NextEntryIndex;
        internal int EntryIndex;
    }

    // Entries chained per key, newest first; removed slots go to a free list.
    internal sealed class MultiHashMapData<TKey, TValue>
    {
        public readonly Dictionary<TKey, int> Heads = new Dictionary<TKey, int>();
        public readonly List<TKey> Keys = new List<TKey>();
        public readonly List<TValue> Values = new List<TValue>();
        public readonly List<int> Next = new List<int>();
        public readonly Stack<int> Free = new Stack<int>();
        public int Count, Capacity;
        public void Add(TKey k, TValue v)
        {
            lock (this)
            {
                int e;
                if (Free.Count > 0) { e = Free.Pop(); Keys[e] = k; Values[e] = v; }
                else { e = Keys.Count; Keys.Add(k); Values.Add(v); Next.Add(-1); }
                Next[e] = Heads.TryGetValue(k, out var h) ? h : -1;
                Heads[k] = e;
                if (++Count > Capacity) Capacity = Count;
            }
        }
        public void RemoveEntry(TKey k, int e)
        {
            lock (this)
            {
                if (!Heads.TryGetValue(k, out var h)) return;
                if (h == e) { if (Next[e] < 0) Heads.Remove(k); else Heads[k] = Next[e]; }
                else
                {
                    int p = h;
                    while (p >= 0 && Next[p] != e) p = Next[p];
                    if (p < 0) return;
                    Next[p] = Next[e];
                }
                Next[e] = -2; Keys[e] = default; Values[e] = default; Free.Push(e); Count--;
            }
        }
        public int RemoveKey(TKey k)
        {
            lock (this)
            {
                if (!Heads.Remove(k, out var e)) return 0;
                int n = 0;
                while (e >= 0) { int nx = Next[e]; Next[e] = -2; Keys[e] = default; Values[e] = default; Free.Push(e); e = nx; n++; }
                Count -= n;
                return n;
            }
        }
        public IEnumerable<int> Live() { for (int i = 0; i < Next.Count; i++) if (Next[i] != -2) yield return i; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct NativeParallelMultiHashMap<TKey, TValue> : IDisposable, IEnumerable<KeyValue<TKey, TValue>> where TKey : struct where TValue : struct
    {
        internal int m_Id;
        public NativeParallelMultiHashMap(int capacity, Allocator allocator) { m_Id = NativeTable.Add(new MultiHashMapData<TKey, TValue> { Capacity = capacity }, allocator); }
        internal readonly MultiHashMapData<TKey, TValue> Data => NativeTable.Get<MultiHashMapData<TKey, TValue>>(m_Id);
        public readonly void Add(TKey key, TValue item) => Data.Add(key, item);
        public readonly int Remove(TKey key) => Data.RemoveKey(key);
        public readonly void Remove(NativeParallelMultiHashMapIterator<TKey> it) => Data.RemoveEntry(it.key, it.EntryIndex);
        public readonly bool TryGetFirstValue(TKey key, out TValue item, out NativeParallelMultiHashMapIterator<TKey> it)
        {
            it = new NativeParallelMultiHashMapIterator<TKey> { key = key, EntryIndex = -1, NextEntryIndex = -1 };
            var d = Data;
            if (!d.Heads.TryGetValue(key, out var e)) { item = default; return false; }
            it.EntryIndex = e; it.NextEntryIndex = d.Next[e]; item = d.Values[e];
            return true;
        }
        public readonly bool TryGetNextValue(out TValue item, ref NativeParallelMultiHashMapIterator<TKey> it)
        {
            var d = Data;
            int e = it.NextEntryIndex;
            // Skip slots freed since the iterator was taken.
            while (e >= 0 && e < d.Next.Count && d.Next[e] == -2) e = -1;
            if (e < 0 || e >= d.Next.Count) { it.EntryIndex = -1; it.NextEntryIndex = -1; item = default; return false; }
            it.EntryIndex = e; it.NextEntryIndex = d.Next[e]; item = d.Values[e];
            return true;
        }
        public readonly Enumerator GetValuesForKey(TKey key) => new Enumerator { m_Map = this, m_Key = key, m_First = true };
        public struct Enumerator : IEnumerator<TValue>
        {
            internal NativeParallelMultiHashMap<TKey, TValue> m_Map; internal TKey m_Key; internal bool m_First; TValue m_Value; NativeParallelMultiHashMapIterator<TKey> m_Iter;
            public bool MoveNext()
            {
                if (m_First) { m_First = false; return m_Map.TryGetFirstValue(m_Key, out m_Value, out m_Iter); }
                return m_Map.TryGetNextValue(out m_Value, ref m_Iter);
            }
            public void Reset() => m_First = true;
            public TValue Current => m_Value;
            object IEnumerator.Current => Current;
            public void Dispose() { }
        }
        /// <summary>
        /// The keys are not sorted here. The array holds each distinct key once, in dictionary
        /// order, then one more copy for each extra entry of a key, so adding a, b, a gives [a, b,
        /// a] with a count of 2. Unity sorts the keys and packs the distinct ones at the front.
        /// </summary>
        public readonly (NativeArray<TKey>, int) GetUniqueKeyArray(Allocator allocator)
        {
            var d = Data;
            var keys = new NativeArray<TKey>(d.Count, allocator);
            int i = 0;
            foreach (var k in d.Heads.Keys) keys[i++] = k;
            int unique = i;
            foreach (var k in d.Heads.Keys) for (int e = d.Next[d.Heads[k]]; e >= 0; e = d.Next[e]) keys[i++] = k;
            return (keys, unique);
        }
        public void Dispose() { NativeTable.Free(m_Id); this = default; }
        public JobHandle Dispose(JobHandle inputDeps) { Dispose(); return inputDeps; }
        public readonly IEnumerator<KeyValue<TKey, TValue>> GetEnumerator()
        {
            var d = Data; var list = new List<KeyValue<TKey, TValue>>();
            foreach (var e in d.Live()) list.Add(new KeyValue<TKey, TValue> { m_Key = d.Keys[e], m_Value = d.Values[e] });
            return list.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial struct KeyValue<TKey, TValue> where TKey : struct where TValue : struct
    {
        internal TKey m_Key; internal TValue m_Value;
        public TValue Value => m_Value;
    }
}
