/*
 * Starts the game through GameRun and checks what start-up leaves behind: the thread culture and
 * the one local world, the level spawner's copies and the values the bakers write once scenes are
 * streamed into that world, and that start-up re-arms the fatal-error handler. LoadIntoLocalWorld
 * streams the scenes in the order given and then steps two frames, so systems have run before the
 * tests read entities.
 */
using System.Globalization;
using System.Reflection;
using Game.Modules.Core.ErrorHandling;
using System.Linq;
using System.Threading;
using Example;
using Game.Modules.Painting;
using Game.Modules.Painting.Components;
using Game.Modules.Player.Components;
using Game.Modules.Player.Movement.FreeFly.Components;
using Game.Modules.Session.Components;
using Unity.Collections;
using Unity.Entities;
using Unity.Entities.Serialization;
using Unity.Rendering;
using Unity.Scenes;
using Unity.Transforms;
using Xunit;

namespace Game.Tests
{
    public class EngineTests
    {
        [Fact]
        public void StartUpMakesTheLocalWorldAndFixesTheCultureBeforeTheSceneWakes()
        {
            // A culture whose number format differs from the invariant one, so the assertion below
            // shows that start-up replaced it before the scene callback ran.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            CultureInfo cultureAtSceneLoad = null;
            // The scene holds only the camera here: the app, once it starts, clears all worlds.
            using var game = new GameRun(() =>
            {
                cultureAtSceneLoad = Thread.CurrentThread.CurrentCulture;
                new UnityEngine.GameObject("Main Camera").AddComponent<UnityEngine.Camera>();
            });

            Assert.Equal(CultureInfo.InvariantCulture, cultureAtSceneLoad);
            Assert.Equal(new[] { "Default World" }, World.All.Select(w => w.Name));
        }

        /// <summary>
        /// Single throws unless start-up left exactly one world. Each scene is waited on in turn,
        /// up to GameRun.Until's default of 15 seconds, before the next one is requested.
        /// </summary>
        static World LoadIntoLocalWorld(GameRun game, params UnityEngine.SceneManagement.Scene[] scenes)
        {
            var world = World.All.Single();
            foreach (var scene in scenes)
            {
                var sceneEntity = SceneSystem.LoadSceneAsync(world.Unmanaged, new EntitySceneReference(scene));
                game.Until(() => SceneSystem.GetSceneStreamingState(world.Unmanaged, sceneEntity) == SceneSystem.SceneStreamingState.LoadedSuccessfully, "the scene");
            }
            game.Frames(2);
            return world;
        }

        [Fact]
        public void TheLevelsSpawnerMakesItsGridOfColouredCopiesOnce()
        {
            using var game = new GameRun(() => { });
            var world = LoadIntoLocalWorld(game, Scenes.BuildLevelScene());
            // The extra frames after loading give the spawner the chance to run again. The single
            // log line checked below then shows that it spawned only once.
            game.Frames(3);

            var copies = world.EntityManager.CreateEntityQuery(typeof(URPMaterialPropertyBaseColor), typeof(LocalToWorld))
                .ToEntityArray(Allocator.Temp).ToArray();
            Assert.Equal(8, copies.Length);
            var positions = copies.Select(e => world.EntityManager.GetComponentData<LocalToWorld>(e).Position).ToList();
            // The spawner stands at (-4, -4, 20) with offsets of 2 on each axis.
            Assert.Contains(new Unity.Mathematics.float3(-2, -2, 22), positions);
            Assert.Contains(new Unity.Mathematics.float3(-4, -4, 20), positions);
            Assert.All(copies, e =>
            {
                // Each copy must carry LocalToWorld and a base colour but no LocalTransform, and
                // its colour's alpha must be 1.
                Assert.False(world.EntityManager.HasComponent<LocalTransform>(e));
                Assert.Equal(1f, world.EntityManager.GetComponentData<URPMaterialPropertyBaseColor>(e).Value.w);
            });
            Assert.Single(game.Log.Split('\n'), l => l.Contains("Spawning Objects"));
            Assert.Contains("Spawned 8", game.Log);
        }

        [Fact]
        public void TheBakersWriteTheirAuthoringValues()
        {
            using var game = new GameRun(() => { });
            var world = LoadIntoLocalWorld(game, Scenes.BuildConfigurationScene(), Scenes.BuildLevelScene());
            var em = world.EntityManager;

            // GetSingleton throws unless the configuration scene produced exactly one
            // SessionConfiguration. The prefab entity it names must still carry Prefab.
            var player = em.CreateEntityQuery(typeof(SessionConfiguration)).GetSingleton<SessionConfiguration>().PlayerPrefab;
            Assert.True(em.HasComponent<Prefab>(player));
            Assert.Equal("PlayerPrefab", em.GetComponentData<PlayerIdentity>(player).Name.ToString());
            Assert.Equal(50f, em.GetComponentData<PlayerAimProperties>(player).MaxCheckDistance);
            Assert.Equal(new Rgb24(0, 255, 255), em.GetComponentData<PlayerPaintingColor>(player).Value);
            Assert.False(em.IsComponentEnabled<PaintingRequest>(player));
            var freeFly = em.GetComponentData<FreeFlyProperties>(player);
            Assert.Equal((5f, 15.24f, 5.2f, 0.0254f), (freeFly.Acceleration, freeFly.MaxSpeed, freeFly.Friction, freeFly.StopSpeed));

            var configuration = em.CreateEntityQuery(typeof(PaintingConfiguration)).GetSingleton<PaintingConfiguration>();
            Assert.Equal(1f, configuration.ProgressRate);
            Assert.Equal(0.75f, configuration.AutoFinishProgressThreshold);

            var paintables = em.CreateEntityQuery(typeof(Paintable), typeof(PaintingState)).ToEntityArray(Allocator.Temp).ToArray();
            // Only the first of the three boxes is read in detail. Its grey of 128 gives a linear
            // red of about 0.2158 under the sRGB curve, which is checked to three places below.
            Assert.Equal(3, paintables.Length);
            var state = em.GetComponentData<PaintingState>(paintables[0]);
            Assert.Equal(new Rgb24(128, 128, 128), state.Color);
            Assert.Equal(1f, state.Progress);
            Assert.Equal(em.GetComponentData<LocalTransform>(paintables[0]).Position, state.Origin);
            Assert.Equal(0.2158f, em.GetComponentData<MaterialPropertyPaintColor>(paintables[0]).Value.x, 3);
        }

        [Fact]
        public void AFatalErrorAfterTheFirstReturnsAndStartUpReArmsTheHandler()
        {
            // The first call ends the process (FailFast), so only the later calls are run here.
            var triggered = typeof(FatalErrorHandler).GetField("_triggered", BindingFlags.Static | BindingFlags.NonPublic);
            using (var game = new GameRun(() => { }))
            {
                // Marks the handler as already triggered through its private static field, so
                // Handle takes the path a second failure would take and logs nothing.
                triggered.SetValue(null, 1);
                FatalErrorHandler.Handle(new System.InvalidOperationException("second failure"));
                Assert.DoesNotContain("second failure", game.Log);
            }

            // A fresh GameRun, started after the first is disposed, must reset the field to 0.
            using (new GameRun(() => { }))
                Assert.Equal(0, triggered.GetValue(null));
        }
    }
}
