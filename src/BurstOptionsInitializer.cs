/*
 * Reads BurstCompiler.Options once after assemblies load, discarding the value, so its setup runs
 * early.
 */
using Unity.Burst;
using UnityEngine;

internal static class BurstOptionsInitializer
{
    [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
    static void Initialize()
    {
        _ = BurstCompiler.Options;
    }
}
