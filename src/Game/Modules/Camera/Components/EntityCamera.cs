using Unity.Entities;

namespace Game.Modules.Camera.Components
{
    /// <summary>
    /// Tag of an entity whose LocalToWorld the main camera follows when it is owned locally.
    /// </summary>
    public struct EntityCamera : IComponentData, IQueryTypeParameter
    {
    }
}
