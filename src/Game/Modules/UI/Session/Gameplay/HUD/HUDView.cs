/*
 * HUD view built only from the HUD template, with no behaviour of its own.
 */
using Game.Modules.UI.Common;

namespace Game.Modules.UI.Session.Gameplay.HUD
{
    public class HUDView : UxmlTemplateView
    {
        public HUDView(UITemplates uiTemplates)
            : base(uiTemplates.HUD)
        {
        }
    }
}
