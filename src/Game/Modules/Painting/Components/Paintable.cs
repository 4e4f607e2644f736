using Unity.Entities;

namespace Game.Modules.Painting.Components
{
    /// <summary>
    /// Tag of an object that players can aim at and paint.
    /// </summary>
    public struct Paintable : IComponentData, IQueryTypeParameter
    {
    }
}
