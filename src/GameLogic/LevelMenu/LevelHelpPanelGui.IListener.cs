namespace GameLogic
{
	public partial class LevelHelpPanelGui
	{
		// The panel only shows why a box is locked; it has nothing to report.
		public interface IListener
		{
		}
	}
}
