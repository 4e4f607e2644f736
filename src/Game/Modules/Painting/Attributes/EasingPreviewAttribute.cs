/*
 * Tags a field with a Unity property attribute that carries a preview height, which defaults to
 * 64.
 */
using UnityEngine;

namespace Game.Modules.Painting.Attributes
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class EasingPreviewAttribute : PropertyAttribute
    {
        public float Height { get; }

        public EasingPreviewAttribute(float height = 64f)
        {
            Height = height;
        }
    }
}
