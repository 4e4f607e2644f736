// Stand-in for Unity.Scenes and Unity.Entities.Serialization: EntitySceneReference and SceneSystem streaming baked sub-scenes into a world.
using System;
using System.Collections.Generic;
using Unity.Entities;
using UnityEngine.SceneManagement;

namespace Unity.Entities.Serialization
{
    [Serializable]
    public struct EntitySceneReference : IEquatable<EntitySceneReference>
    {
        internal Scene m_Scene;
        public EntitySceneReference(Scene scene) { m_Scene = scene; }
        public bool Equals(EntitySceneReference o) => m_Scene == o.m_Scene;
        public override bool Equals(object o) => o is EntitySceneReference r && Equals(r);
        public override int GetHashCode() => m_Scene.GetHashCode();
        public override string ToString() => m_Scene.IsValid() ? $"EntitySceneReference({m_Scene.name})" : "EntitySceneReference(none)";
    }
}

namespace Unity.Scenes
{
    using Unity.Entities.Serialization;

    public struct SceneReference : IComponentData { public int SceneHandle; }
    public struct RequestSceneLoaded : IComponentData { public SceneLoadFlags LoadFlags; }

    [Flags]
    public enum SceneLoadFlags { DisableAutoLoad = 2, BlockOnStreamIn = 4, NewInstance = 8, BlockOnImport = 16 }

    internal struct SceneLoadRecord : IComponentData
    {
        internal Scene Scene;
        internal SceneSystem.SceneStreamingState State;
        internal List<Entity> Entities;
        public override string ToString() => $"{Scene.name}: {State}";
    }

    [UpdateInGroup(typeof(InitializationSystemGroup))]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial struct SceneSystem : ISystem
    {
        public enum SceneStreamingState
        {
            Unloaded, Unloading, LoadingSceneHeader, LoadedSceneHeader, LoadingSectionEntities, LoadedSectionEntities,
            LoadedSuccessfully, LoadedWithSectionErrors, FailedLoadingSceneHeader,
        }
        public struct LoadParameters { public SceneLoadFlags Flags; }

        internal static event Action<World, Scene, List<Entity>> Baked;

        /// <summary>
        /// Both load flags are stored here but never read, so a load always takes two updates. In
        /// Unity, BlockOnStreamIn finishes the load synchronously and DisableAutoLoad leaves the
        /// sections unloaded.
        /// </summary>
        public static Entity LoadSceneAsync(WorldUnmanaged world, EntitySceneReference sceneReference, LoadParameters parameters = default)
        {
            var em = world.EntityManager;
            var e = em.CreateEntity();
            var scene = sceneReference.m_Scene;
            em.SetName(e, $"Scene: {scene.name}");
            em.AddComponentData(e, new SceneReference { SceneHandle = scene.handle });
            em.AddComponentData(e, new RequestSceneLoaded { LoadFlags = parameters.Flags });
            em.AddComponentDataAny(e, new SceneLoadRecord
            {
                Scene = scene,
                State = scene.IsValid() ? SceneStreamingState.LoadingSceneHeader : SceneStreamingState.FailedLoadingSceneHeader,
                Entities = new List<Entity>(),
            });
            return e;
        }

        public static SceneStreamingState GetSceneStreamingState(WorldUnmanaged world, Entity sceneEntity)
        {
            var em = world.EntityManager;
            if (!em.Exists(sceneEntity) || !em.HasComponent<SceneLoadRecord>(sceneEntity)) return SceneStreamingState.Unloaded;
            return em.GetComponentDataAny<SceneLoadRecord>(sceneEntity).State;
        }

        public void OnUpdate(ref SystemState state)
        {
            var em = state.EntityManager;
            foreach (var e in em.GetEntitiesWith(TypeManager.GetTypeIndex<SceneLoadRecord>()))
            {
                var rec = em.GetComponentDataAny<SceneLoadRecord>(e);
                switch (rec.State)
                {
                    case SceneStreamingState.LoadingSceneHeader:
                        rec.State = rec.Scene.IsValid() ? SceneStreamingState.LoadingSectionEntities : SceneStreamingState.FailedLoadingSceneHeader;
                        break;
                    case SceneStreamingState.LoadingSectionEntities:
                        var ctx = new BakingContext(em, rec.Scene);
                        try { ctx.BakeScene(); }
                        catch (Exception ex) { ctx.Errors++; UnityEngine.Debug.LogException(ex); }
                        rec.Entities.AddRange(ctx.Created);
                        rec.State = ctx.Errors == 0 ? SceneStreamingState.LoadedSuccessfully : SceneStreamingState.LoadedWithSectionErrors;
                        try { Baked?.Invoke(state.World, rec.Scene, ctx.Created); } catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
                        break;
                    default: continue;
                }
                em.SetComponentDataAny(e, rec);
            }
        }
    }
}
