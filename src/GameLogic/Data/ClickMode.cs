/*
 * Click modes: setting a cell's colour or setting a dot.
 */
namespace GameLogic
{
	public enum ClickMode
	{
		SetColor,
		SetDot,
	}
}
