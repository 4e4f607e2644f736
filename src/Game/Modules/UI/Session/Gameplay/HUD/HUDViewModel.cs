/*
 * HUD view model with no members.
 */
namespace Game.Modules.UI.Session.Gameplay.HUD
{
    public class HUDViewModel
    {
    }
}
