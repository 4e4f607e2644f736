/*
 * Gameplay view model with no members.
 */
namespace Game.Modules.UI.Session.Gameplay
{
    public class GameplayVIewModel
    {
    }
}
