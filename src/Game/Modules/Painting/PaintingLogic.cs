/*
 * Painting permission check; CanPaint returns false for every call.
 */
namespace Game.Modules.Painting
{
	public static class PaintingLogic
	{
		public static bool CanPaint()
		{
			return false;
		}
	}
}
