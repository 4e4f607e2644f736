/*
 * Per-entity override of the shader property _PaintSpreadRadius; Entities Graphics feeds this
 * single float to it.
 */
namespace Game.Modules.Painting.Components
{
    [global::Unity.Rendering.MaterialProperty(
        "_PaintSpreadRadius"
    )]
    public struct MaterialPropertyPaintSpreadRadius :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public float Value;
    }
}
