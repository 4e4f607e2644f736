/*
 * Gameplay screen template that hosts the HUD view inside itself.
 */
using Game.Modules.UI.Common;
using Game.Modules.UI.Session.Gameplay.HUD;
using UnityEngine.UIElements;

namespace Game.Modules.UI.Session.Gameplay
{
    public class GameplayView : UxmlTemplateView
    {
        readonly HUDView _hudView;

        public GameplayView(HUDView hudView, UITemplates uiTemplates)
            : base(uiTemplates.Gameplay)
        {
            _hudView = hudView;

            Add(hudView);

            // Focusable with tabIndex -1 lets SessionView give it focus in code while keeping it
            // out of tab navigation.
            focusable = true;
            tabIndex = -1;
        }
    }
}
