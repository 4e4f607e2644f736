// What the engine's scene files would hold, built in code: the main scene and the two entity sub-scenes.
using System;
using System.IO;
using System.Reflection;
using Experimental.ManyObjects.Authoring;
using Game.Modules.Application;
using Game.Modules.Camera.Authoring;
using Game.Modules.Painting.Authoring;
using Game.Modules.Player.Authoring;
using Game.Modules.Player.Movement.FreeFly.Authoring;
using Game.Modules.Session;
using Game.Modules.Session.Authoring;
using Game.Modules.UI;
using Unity.Entities.Serialization;
using Unity.NetCode;
using Unity.Rendering;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace Example
{
    /// <summary>
    /// BuildMainScene is the callback Program hands to PlayerLoop.Start. Both sub-scene builders
    /// run inside it, through SessionConfiguration, while App is still inactive.
    /// </summary>
    public static class Scenes
    {
        public static void BuildMainScene()
        {
            // The MainCamera tag is what Camera.main looks up, so code that asks for the main
            // camera finds this one.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();

            // Built inactive so the inspector fields are set before the components wake, as the
            // engine's serializer does.
            var app = new GameObject("App");
            app.SetActive(false);
            app.AddComponent<EventSystem>();
            app.AddComponent<InputSystemUIInputModule>();
            var builder = app.AddComponent<GameAppBuilder>();
            builder.sessionServiceConfiguration = SessionConfiguration();
            builder.uiTemplates = Templates();
            // Both fields must be assigned above this line, because activating App is what wakes
            // GameAppBuilder.
            app.SetActive(true);
        }

        /// <summary>
        /// Every call builds both entity sub-scenes again, configuration first and then level. It
        /// stores them as EntitySceneReference values in the configuration's inspector-only
        /// properties.
        /// </summary>
        public static SessionServiceConfiguration SessionConfiguration()
        {
            var configuration = new SessionServiceConfiguration();
            SetInspectorField(configuration, nameof(SessionServiceConfiguration.ConfigurationScene), new EntitySceneReference(BuildConfigurationScene()));
            SetInspectorField(configuration, nameof(SessionServiceConfiguration.DefaultLevel), new EntitySceneReference(BuildLevelScene()));
            return configuration;
        }

        /// <summary>
        /// Each name passed to SetInspectorField must belong to an auto-property with a compiler
        /// backing field. Otherwise GetField returns null and the call fails with a
        /// NullReferenceException.
        /// </summary>
        public static UITemplates Templates()
        {
            var templates = new UITemplates();
            SetInspectorField(templates, nameof(UITemplates.Application), View("Application/ApplicationView.uxml"));
            SetInspectorField(templates, nameof(UITemplates.MainMenu), View("MainMenu/MainMenuView.uxml"));
            SetInspectorField(templates, nameof(UITemplates.Loading), View("Loading/LoadingView.uxml"));
            SetInspectorField(templates, nameof(UITemplates.Session), View("Session/SessionView.uxml"));
            SetInspectorField(templates, nameof(UITemplates.SessionMenu), View("Session/SessionMenu/SessionMenuView.uxml"));
            SetInspectorField(templates, nameof(UITemplates.Gameplay), View("Session/Gameplay/GameplayView.uxml"));
            SetInspectorField(templates, nameof(UITemplates.HUD), View("Session/Gameplay/HUD/HUDView.uxml"));
            return templates;
        }

        /// <summary>
        /// Returns only the Configuration scene. The player prefab lives in a separate Prefabs
        /// scene and is reached through the session object's playerPrefab reference.
        /// </summary>
        public static Scene BuildConfigurationScene()
        {
            var prefabs = SceneManager.CreateScene("Prefabs");
            var player = new GameObject("Player");
            var ghost = player.AddComponent<GhostAuthoringComponent>();
            // With HasOwner set, OwnerPredicted has the owning client predict this ghost while
            // other clients interpolate it.
            ghost.DefaultGhostMode = GhostMode.OwnerPredicted;
            ghost.HasOwner = true;
            player.AddComponent<PlayerAuthoring>();
            player.AddComponent<FreeFlyMovementAuthoring>();
            player.AddComponent<EntityCameraAuthoring>();
            SceneManager.MoveGameObjectToScene(player, prefabs);

            var scene = SceneManager.CreateScene("Configuration");
            var session = new GameObject("Session Configuration");
            session.AddComponent<SessionConfigurationAuthoring>().playerPrefab = player;
            SceneManager.MoveGameObjectToScene(session, scene);
            var painting = new GameObject("Painting Configuration");
            painting.AddComponent<PaintingConfigurationAuthoring>();
            SceneManager.MoveGameObjectToScene(painting, scene);
            return scene;
        }

        /// <summary>
        /// Returns the Level scene with three paintable boxes and the spawner. The cube the spawner
        /// copies sits in a separate Level Prefabs scene.
        /// </summary>
        public static Scene BuildLevelScene()
        {
            var scene = SceneManager.CreateScene("Level");
            // Three paintable boxes a few metres in front of the spawn point (the origin, facing +z).
            for (var i = 0; i < 3; i++)
            {
                var box = new GameObject($"Paintable {i}");
                // For i = 0, 1, 2 this gives x = -3, 0, 3. The box centres are 3 m apart at z = 6,
                // and with 2 m sides there is a 1 m gap between neighbours.
                box.transform.position = new Vector3((i - 1) * 3f, 0f, 6f);
                box.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
                var ghost = box.AddComponent<GhostAuthoringComponent>();
                // Clients interpolate these boxes rather than predict them, unlike the
                // owner-predicted player.
                ghost.DefaultGhostMode = GhostMode.Interpolated;
                box.AddComponent<PaintableAuthoring>();
                SceneManager.MoveGameObjectToScene(box, scene);
            }

            var prefabs = SceneManager.CreateScene("Level Prefabs");
            var cube = new GameObject("Cube");
            cube.AddComponent<URPMaterialPropertyBaseColorAuthoring>();
            SceneManager.MoveGameObjectToScene(cube, prefabs);

            var spawner = new GameObject("Object Spawner");
            spawner.transform.position = new Vector3(-4f, -4f, 20f);
            var spawnerAuthoring = spawner.AddComponent<ObjectSpawnerAuthoring>();
            // The spawner holds the cube's own Transform in Level Prefabs, not a copy.
            spawnerAuthoring.prefab = cube.transform;
            // A 2 × 2 × 2 grid has eight cells.
            spawnerAuthoring.gridSize = new Vector3Int(2, 2, 2);
            spawnerAuthoring.spawnOffset = new Vector3(2f, 2f, 2f);
            SceneManager.MoveGameObjectToScene(spawner, scene);
            return scene;
        }

        /// <summary>
        /// For "Loading/LoadingView.uxml" this reads &lt;base
        /// directory&gt;/Game/Modules/UI/Loading/LoadingView.uxml, and the path argument keeps its
        /// forward slashes as given.
        /// </summary>
        static VisualTreeAsset View(string path) =>
            VisualTreeAsset.LoadFromFile(Path.Combine(AppContext.BaseDirectory, "Game", "Modules", "UI", path));

        // Inspector-only properties ([field: SerializeField] ... { get; private set; }) are written to
        // their backing fields, as the engine's serializer does.
        static void SetInspectorField(object target, string property, object value) =>
            target.GetType().GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!
                .SetValue(target, value);
    }
}
