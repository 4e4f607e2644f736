// Stand-in for Unity.Collections.LowLevel.Unsafe: UnsafeUtility.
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
    }
}
