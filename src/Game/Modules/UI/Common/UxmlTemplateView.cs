/*
 * Base for views built from a UXML template: clones it into itself and fills its parent.
 */
namespace Game.Modules.UI.Common;

using JetBrains.Annotations;
using UnityEngine.UIElements;

[PublicAPI]
public abstract class UxmlTemplateView : VisualElement
{
    protected UxmlTemplateView(VisualTreeAsset template)
    {
        template.CloneTree(this);
        this.StretchToParentSize();
    }
}
