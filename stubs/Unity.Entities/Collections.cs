// Stand-in of Unity.Collections, Unity.Burst, Unity.Jobs and Unity.Transforms, not the packages
// themselves: the pieces that the navigation uses.
using System;
using System.Collections.Generic;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp,
        Persistent
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class NativeDisableParallelForRestrictionAttribute : Attribute
    {
    }

    /// <summary>
    /// A list that grows as items are added; copies share its items.
    /// </summary>
    public struct NativeList<T> where T : unmanaged
    {
        private List<T> _list;

        public NativeList(int initialCapacity, Allocator allocator) => _list = new List<T>(initialCapacity);

        public T this[int index] => _list[index];

        public void Add(in T value) => _list.Add(value);

        public void Clear() => _list.Clear();
    }

    /// <summary>
    /// A set of distinct values.
    /// </summary>
    public struct NativeHashSet<T> : IDisposable where T : unmanaged, IEquatable<T>
    {
        private HashSet<T> _set;

        public NativeHashSet(int initialCapacity, Allocator allocator) => _set = new HashSet<T>(initialCapacity);

        /// <summary>False when the value was there already.</summary>
        public bool Add(T item) => _set.Add(item);

        public void Dispose() => _set = null;
    }

    /// <summary>
    /// A map from each key to any number of values.
    /// </summary>
    public struct NativeParallelMultiHashMap<TKey, TValue>
    {
        private Dictionary<TKey, List<TValue>> _map;

        public NativeParallelMultiHashMap(int capacity, Allocator allocator) => _map = new Dictionary<TKey, List<TValue>>(capacity);

        public void Clear() => _map.Clear();

        public IEnumerable<TValue> GetValuesForKey(TKey key) => _map.TryGetValue(key, out var values) ? values : (IEnumerable<TValue>)Array.Empty<TValue>();

        public ParallelWriter AsParallelWriter() => new ParallelWriter { Map = _map };

        public struct ParallelWriter
        {
            internal Dictionary<TKey, List<TValue>> Map;

            public void Add(TKey key, TValue value)
            {
                if (!Map.TryGetValue(key, out var values)) Map[key] = values = new List<TValue>();
                values.Add(value);
            }
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public class BurstCompileAttribute : Attribute
    {
    }
}

namespace Unity.Burst.Intrinsics
{
    // Only there so that the namespace, which a script imports, exists.
    public struct v128
    {
    }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
    }
}

namespace Unity.Transforms
{
    public struct LocalTransform : IComponentData
    {
        public float3 Position;
        public quaternion Rotation;
        public float Scale;
    }
}
