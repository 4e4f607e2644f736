/*
 * Bakes a GameObject into a paintable entity. It adds a paintable tag, a painting process and a
 * snapshot slot, and a painting state that starts already complete in the authored color at the
 * object's position. The same linear color goes into both the base and paint material properties,
 * and the spread origin matches the state origin, so the baked entity shows an evenly colored
 * surface.
 */
using Game.Modules.Painting.Components;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using UnityEngine;

namespace Game.Modules.Painting.Authoring
{
    public class PaintableAuthoring : MonoBehaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f);

        private class PaintableAuthoringBaker : Baker<PaintableAuthoring>
        {
            public override void Bake(PaintableAuthoring authoring)
            {
                var entity = GetEntity(TransformUsageFlags.Dynamic);
                AddComponent(entity, new Paintable());
                AddComponent(entity, new PaintingProcess());
                // Setting Progress to 1 makes IsCompleted true, so the object starts finished
                // rather than mid-spread. BaseColor is left at its default.
                AddComponent(entity, new PaintingState
                {
                    Color = Rgb24.FromColor32(authoring.color),
                    Progress = 1.0f,
                    Origin = authoring.transform.position
                });
                AddComponent(entity, new PaintingSnapshotData());

                // This uses the linear-space channels of the authored color. The state keeps the
                // Color32 form through Rgb24, converted implicitly from Color.
                var paintColor = new float3(authoring.color.linear.r, authoring.color.linear.g,
                    authoring.color.linear.b);
                AddComponent(entity, new MaterialPropertyBaseColor { Value = paintColor });
                AddComponent(entity, new MaterialPropertyPaintColor { Value = paintColor });
                AddComponent(entity, new MaterialPropertyPaintSpreadOrigin
                {
                    Value = authoring.transform.position
                });
                // The radius component is added with its default value rather than one derived
                // from the authored object.
                AddComponent<MaterialPropertyPaintSpreadRadius>(entity);
            }
        }
    }
}
