/*
 * Per-entity override of the shader property _PaintColor; Entities Graphics feeds this float3
 * Value to it.
 */
namespace Game.Modules.Painting.Components
{
    [global::Unity.Rendering.MaterialProperty(
        "_PaintColor"
    )]
    public struct MaterialPropertyPaintColor :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Mathematics.float3 Value;
    }
}
