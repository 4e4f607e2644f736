/*
 * Per-entity override of the shader property _PaintSpreadOrigin; Entities Graphics feeds this
 * float3 Value to it as a position.
 */
namespace Game.Modules.Painting.Components
{
    [global::Unity.Rendering.MaterialProperty(
        "_PaintSpreadOrigin"
    )]
    public struct MaterialPropertyPaintSpreadOrigin :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Mathematics.float3 Value;
    }
}
