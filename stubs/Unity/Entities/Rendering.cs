// Stand-in for Unity.Rendering material property components (plain data, nothing is drawn) and their authoring.
using System;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace Unity.Rendering
{
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class MaterialPropertyAttribute : Attribute
    {
        public MaterialPropertyAttribute(string materialPropertyName, short overrideSizeGPU = -1) { Name = materialPropertyName; OverrideSizeGPU = overrideSizeGPU; }
        public string Name { get; }
        public short OverrideSizeGPU { get; }
    }

    [MaterialProperty("_BaseColor")]
    public struct URPMaterialPropertyBaseColor : IComponentData { public float4 Value; }

    public class URPMaterialPropertyBaseColorAuthoring : MonoBehaviour
    {
        public Color color = Color.white;

        sealed class URPMaterialPropertyBaseColorBaker : Baker<URPMaterialPropertyBaseColorAuthoring>
        {
            public override void Bake(URPMaterialPropertyBaseColorAuthoring authoring)
            {
                var c = authoring.color.linear;
                AddComponent(GetEntity(TransformUsageFlags.Renderable), new URPMaterialPropertyBaseColor { Value = new float4(c.r, c.g, c.b, c.a) });
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    internal static class RenderingNamespace { }
}
