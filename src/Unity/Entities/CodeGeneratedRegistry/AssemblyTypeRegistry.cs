/*
 * Builds one read-only TypeRegistry from a fixed array of 18 TypeRegistryEntry records covering
 * painting, player, free-fly movement and session component types. It is created once, when the
 * class's static fields are initialized. Each record pairs a type with its StableTypeHash, its
 * layout sizes and a maximum chunk capacity. It also sets MemoryOrdering by passing that same hash
 * to the class's GetMemoryOrderingStable. Callers read the result through the static TypeRegistry
 * field, and nothing here changes it afterwards. The Preserve attribute keeps Unity's managed code
 * stripping from removing the class.
 */
using System;
using Unity.Entities;
using Unity.Entities.Serialization;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.Scripting;
using UnityEngine.Scripting.APIUpdating;

namespace Unity.Entities.CodeGeneratedRegistry
{
    [UnityEngine.Scripting.Preserve]
    public partial class AssemblyTypeRegistry
    {
        /// <summary>
        /// TypeRegistry.Create takes all entries as a single array literal, so adding a component
        /// means appending another TypeRegistryEntry with every field filled in the same way. Every
        /// entry here is ComponentData with BufferCapacity -1, ElementSize equal to TypeSize, null
        /// RequiredComponents and BlobAssetRefOffsets, and an empty rather than null WriteGroups
        /// array. SessionConfiguration is the only entry with EntityOffsets, a single offset at
        /// byte 0, and all others pass null. MaximumChunkCapacity is written per type, not computed
        /// from size: the 16-byte PaintingSnapshotData uses 24385, while the 16-byte
        /// PlayerAimTarget and FreeFlyProperties use 325.
        /// </summary>
        public static readonly TypeRegistry TypeRegistry = TypeRegistry.Create(new []
        {
            new TypeRegistryEntry()
            {
                // The StableTypeHash and the argument to GetMemoryOrderingStable are the same
                // literal in each entry, here 18274242337512931064UL. A hash change must therefore
                // be made in both places, or MemoryOrdering will be derived from a different value
                // than the one the registry stores. The UL suffix is required because values such
                // as this one exceed long.MaxValue (9223372036854775807), so they only fit in
                // ulong. Sizes are 12 bytes with a capacity of 1300 here, but equal sizes do not
                // imply equal capacities: the 12-byte PlayerPaintingColor uses 325.
                Type = typeof(global::Game.Modules.Painting.Components.MaterialPropertyBaseColor),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 18274242337512931064UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 12,
                TypeSize = 12,
                MaximumChunkCapacity = 1300,
                MemoryOrdering = GetMemoryOrderingStable(18274242337512931064UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Painting.Components.MaterialPropertyPaintColor),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 1292250281214945785UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 12,
                TypeSize = 12,
                MaximumChunkCapacity = 1300,
                MemoryOrdering = GetMemoryOrderingStable(1292250281214945785UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Painting.Components.MaterialPropertyPaintSpreadOrigin),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 14112801925003348143UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 12,
                TypeSize = 12,
                MaximumChunkCapacity = 1300,
                MemoryOrdering = GetMemoryOrderingStable(14112801925003348143UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Painting.Components.MaterialPropertyPaintSpreadRadius),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 18361456814014087213UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 4,
                TypeSize = 4,
                MaximumChunkCapacity = 2600,
                MemoryOrdering = GetMemoryOrderingStable(18361456814014087213UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Painting.Components.PaintingConfiguration),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 6145997134275606316UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 32,
                TypeSize = 32,
                MaximumChunkCapacity = 325,
                MemoryOrdering = GetMemoryOrderingStable(6145997134275606316UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Painting.Components.PaintingProperties),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 151829619503526212UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 24,
                TypeSize = 24,
                MaximumChunkCapacity = 433,
                MemoryOrdering = GetMemoryOrderingStable(151829619503526212UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Painting.Components.PaintingRequest),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 7155002745876437476UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 32,
                TypeSize = 32,
                MaximumChunkCapacity = 325,
                MemoryOrdering = GetMemoryOrderingStable(7155002745876437476UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Painting.Components.PaintingSnapshotData),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 8299320234417631788UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 16,
                TypeSize = 16,
                MaximumChunkCapacity = 24385,
                MemoryOrdering = GetMemoryOrderingStable(8299320234417631788UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Player.Components.PlayerAimProperties),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 7559420129484763828UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 4,
                TypeSize = 4,
                MaximumChunkCapacity = 2600,
                MemoryOrdering = GetMemoryOrderingStable(7559420129484763828UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Player.Components.PlayerAimTarget),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 4154317635357014541UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 16,
                TypeSize = 16,
                MaximumChunkCapacity = 325,
                MemoryOrdering = GetMemoryOrderingStable(4154317635357014541UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Player.Components.PlayerIdentity),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 14553872676445627476UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 128,
                TypeSize = 128,
                MaximumChunkCapacity = 40,
                MemoryOrdering = GetMemoryOrderingStable(14553872676445627476UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Player.Components.PlayerInput),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 8322581033732146360UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 26,
                TypeSize = 26,
                MaximumChunkCapacity = 315,
                MemoryOrdering = GetMemoryOrderingStable(8322581033732146360UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Player.Components.PlayerPaintingColor),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 16284463446052800694UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 12,
                TypeSize = 12,
                MaximumChunkCapacity = 325,
                MemoryOrdering = GetMemoryOrderingStable(16284463446052800694UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyProperties),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 11387124650792284371UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 16,
                TypeSize = 16,
                MaximumChunkCapacity = 325,
                MemoryOrdering = GetMemoryOrderingStable(11387124650792284371UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 14167056549855812531UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 28,
                TypeSize = 28,
                MaximumChunkCapacity = 292,
                MemoryOrdering = GetMemoryOrderingStable(14167056549855812531UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Session.Components.ConnectionApprovalRequest),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 17680906803107270437UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 1,
                TypeSize = 1,
                MaximumChunkCapacity = 5200,
                MemoryOrdering = GetMemoryOrderingStable(17680906803107270437UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Session.Components.EnterGameRequest),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 11754822097537802620UL,
                EntityOffsets = null,
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 128,
                TypeSize = 128,
                MaximumChunkCapacity = 40,
                MemoryOrdering = GetMemoryOrderingStable(11754822097537802620UL),
            },
            new TypeRegistryEntry()
            {
                Type = typeof(global::Game.Modules.Session.Components.SessionConfiguration),
                Category = TypeCategory.ComponentData,
                RequiredComponents = null,
                StableTypeHash = 3331142445601916647UL,
                EntityOffsets = new EntityOffsetInfo[]{new EntityOffsetInfo{Offset = 0}},
                BlobAssetRefOffsets = null,
                WriteGroups = new int[] {  },
                BufferCapacity = -1,
                ElementSize = 4,
                TypeSize = 4,
                MaximumChunkCapacity = 2600,
                MemoryOrdering = GetMemoryOrderingStable(3331142445601916647UL),
            },
        });
    }
}
