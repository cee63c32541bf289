/*
 * Music kinds; MusicTable rows are keyed by these values.
 */
namespace GameLogic
{
	public enum MusicType
	{
		Menu,
		Game,
	}
}
