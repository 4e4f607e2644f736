namespace Unity.Entities.CodeGeneratedRegistry
{
    public partial class AssemblyTypeRegistry
    {
        /// <summary>
        /// The memory ordering of a type is its stable type hash, so it stays the same across builds.
        /// </summary>
        static ulong GetMemoryOrderingStable(ulong stableTypeHash) => stableTypeHash;
    }
}
