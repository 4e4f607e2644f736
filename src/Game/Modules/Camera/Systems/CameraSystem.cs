/*
 * Makes the main Unity camera follow the locally owned entity tagged EntityCamera, copying its
 * world position and rotation during presentation.
 */
using Game.Modules.Camera.Components;
using Unity.Entities;
using Unity.NetCode;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.Scripting;

namespace Game.Modules.Camera.Systems
{
    [UpdateInGroup(typeof(PresentationSystemGroup))]
    public class CameraSystem : SystemBase
    {
        private Transform _cameraTransform;

        [Preserve]
        protected override void OnStartRunning()
        {
            // Camera.main is looked up once when the system starts running; without it the system
            // disables itself, so OnUpdate never uses a null transform.
            var mainCamera = UnityEngine.Camera.main;
            if (mainCamera == null)
            {
                Debug.LogError("Main camera not found");
                Enabled = false;
                return;
            }

            _cameraTransform = mainCamera.transform;
        }

        [Preserve]
        protected override void OnUpdate()
        {
            // Only entities this client owns qualify; returning after the first match lets one
            // entity drive the camera, and no match leaves the camera where it is.
            foreach (var localToWorld in SystemAPI.Query<RefRO<LocalToWorld>>()
                         .WithAll<EntityCamera, GhostOwnerIsLocal>())
            {
                _cameraTransform.SetPositionAndRotation(
                    localToWorld.ValueRO.Position,
                    localToWorld.ValueRO.Rotation
                );

                return;
            }
        }
    }
}
