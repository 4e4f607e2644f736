using Unity.Burst.Intrinsics;
using Unity.Entities;
namespace Assembly_CSharp_Generated_Game_Modules_Player_Components
{
    internal partial struct Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataCompareCommandSystem
    {
        internal partial struct CompareJob
        {
            /// <summary>
            /// Records the tick of every input held in each entity's buffer, once per tick.
            /// </summary>
            public void Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask)
            {
                var inputs = chunk.GetBufferAccessor(ref inputTypeHandle);
                for (int i = 0; i < chunk.Count; ++i)
                {
                    var buffer = inputs[i];
                    for (int j = 0; j < buffer.Length; ++j)
                        map.TryAdd(buffer[j].Tick, buffer[j].Tick);
                }
            }
        }
    }
}
