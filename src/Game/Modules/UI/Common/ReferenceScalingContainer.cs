/*
 * Fills its parent and scales one inner content element, laid out at a fixed reference size, by a
 * single uniform factor so it fits inside the parent and is centred in it. Children added to this
 * element land in that inner element, not beside it. The scale is recomputed whenever the
 * parent-sized geometry changes and whenever a reference dimension is set. Sizes that are zero,
 * negative, NaN or infinite are ignored, so a reference is never set to a bad value and a layout
 * that is not yet resolved leaves the scale as it was.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace Game.Modules.UI.Common
{
    [UxmlElement]
    public partial class ReferenceScalingContainer : VisualElement
    {
        /// <summary>
        /// Inner element at reference size that holds all user children; it is scaled and offset,
        /// never resized to the container.
        /// </summary>
        readonly VisualElement m_Content;

        [UxmlAttribute]
        public float ReferenceWidth
        {
            // A rejected value leaves the previous width and the current scale in place, with no
            // error.
            get => m_ReferenceWidth;
            set
            {
                if (!IsValidSize(value))
                {
                    return;
                }

                m_ReferenceWidth = value;
                m_Content.style.width = value;
                // Uses the current layout; before the first layout pass this size is not valid, so
                // nothing changes until the next GeometryChangedEvent.
                UpdateScale(layout.width, layout.height);
            }
        }

        [UxmlAttribute]
        public float ReferenceHeight
        {
            get => m_ReferenceHeight;
            set
            {
                if (!IsValidSize(value))
                {
                    return;
                }

                m_ReferenceHeight = value;
                m_Content.style.height = value;
                UpdateScale(layout.width, layout.height);
            }
        }


        /// <summary>
        /// Routing contentContainer to m_Content makes Add and UXML children go into the scaled
        /// element.
        /// </summary>
        public override VisualElement contentContainer => m_Content;

        /// <summary>
        /// Field initializers run before the constructor body, so the content starts at 1000 by
        /// 1000.
        /// </summary>
        float m_ReferenceWidth = 1000;
        float m_ReferenceHeight = 1000;

        public ReferenceScalingContainer()
        {
            AddToClassList("reference-scaling-container");

            // Absolute with all four edges at 0 stretches the container over its parent.
            style.position = Position.Absolute;
            style.left = 0;
            style.right = 0;
            style.top = 0;
            style.bottom = 0;

            m_Content = new VisualElement { name = "content" };
            m_Content.AddToClassList("reference-scaling-container__content");

            m_Content.style.position = Position.Absolute;
            m_Content.style.width = m_ReferenceWidth;
            m_Content.style.height = m_ReferenceHeight;
            // A top-left origin makes scaling grow from the corner, so left and top alone decide
            // where the scaled content sits.
            m_Content.style.transformOrigin = new TransformOrigin(0, 0, 0);

            // hierarchy.Add is needed because Add would route into contentContainer, which is
            // m_Content itself.
            hierarchy.Add(m_Content);
            RegisterCallback<GeometryChangedEvent>(OnGeometryChanged);
        }

        void OnGeometryChanged(GeometryChangedEvent evt)
        {
            UpdateScale(evt.newRect.width, evt.newRect.height);
        }

        void UpdateScale(float width, float height)
        {
            if (!IsValidSize(width) || !IsValidSize(height))
            {
                return;
            }

            // With a 1920 by 1080 container and a 1000 by 1000 reference, scale is min(1.92, 1.08)
            // = 1.08, content is 1080 by 1080, left is 420 and top is 0.
            var scale = Mathf.Min(width / m_ReferenceWidth, height / m_ReferenceHeight);
            var scaledWidth = m_ReferenceWidth * scale;
            var scaledHeight = m_ReferenceHeight * scale;

            m_Content.style.scale = new Scale(new Vector2(scale, scale));
            m_Content.style.left = (width - scaledWidth) * 0.5f;
            m_Content.style.top = (height - scaledHeight) * 0.5f;
        }

        static bool IsValidSize(float value) =>
            value > 0.0f && !float.IsNaN(value) && !float.IsInfinity(value);
    }
}
