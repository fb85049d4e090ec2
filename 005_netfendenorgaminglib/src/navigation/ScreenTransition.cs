/*
 * Records the source and target of the running screen switch, so a new switch can finish it first.
 */
namespace net.fendenor.gaminglib.navigation
{
	internal class ScreenTransition
	{
		public ScreenView fromScreen;
		public ScreenView toScreen;
		public ScreenTransition (ScreenView fromScreen, ScreenView toScreen)
		{
			this.fromScreen = fromScreen;
			this.toScreen = toScreen;
		}
	}
}
