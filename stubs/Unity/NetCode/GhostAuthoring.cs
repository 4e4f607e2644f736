// Stand-in for Unity.NetCode ghost authoring: the GhostAuthoringComponent MonoBehaviour and its baker.
using System;
using Unity.Entities;
using UnityEngine;

namespace Unity.NetCode
{
    public struct GhostConfig : IComponentData
    {
        public ulong TypeHash;
        public ulong PrespawnKey;
        public GhostMode Mode;
        public bool HasOwner;
    }

    public partial class GhostAuthoringComponent : MonoBehaviour
    {
        public GhostMode DefaultGhostMode = GhostMode.Interpolated;
        public bool HasOwner;
        public string prefabId = "";

        internal static ulong PrespawnKeyOf(GameObject go)
        {
            var path = "";
            for (var t = go.transform; t != null; t = t.parent)
            {
                int index = t.parent != null ? t.GetSiblingIndex() : Array.IndexOf(go.scene.GetRootGameObjects(), t.gameObject);
                path = $"/{index}:{t.gameObject.name}{path}";
            }
            return NetCodeWorld.Fnv($"{go.scene.name}{path}");
        }

        sealed class GhostAuthoringBaker : Baker<GhostAuthoringComponent>
        {
            public override void Bake(GhostAuthoringComponent authoring)
            {
                var entity = GetEntity(TransformUsageFlags.Dynamic);
                var go = authoring.gameObject;
                // In this stub all ghost identity goes into one GhostConfig, with the type taken
                // from a hash of prefabId or of the object's name, while Unity's baker adds its
                // own set of ghost components.
                AddComponent(entity, new GhostConfig
                {
                    TypeHash = NetCodeWorld.Fnv(string.IsNullOrEmpty(authoring.prefabId) ? go.name : authoring.prefabId),
                    PrespawnKey = PrespawnKeyOf(go),
                    Mode = authoring.DefaultGhostMode,
                    HasOwner = authoring.HasOwner,
                });
                if (authoring.HasOwner)
                {
                    AddComponent(entity, new GhostOwner());
                    AddComponent(entity, new GhostOwnerIsLocal());
                    SetComponentEnabled<GhostOwnerIsLocal>(entity, false);
                }
            }
        }
    }
}
