/*
 * ECS component storing a Unity.Mathematics AABB as the painting's bounding box.
 */
namespace Game.Modules.Painting.Components
{
    public struct PaintingProperties :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Mathematics.AABB BoundingBox;
    }
}
