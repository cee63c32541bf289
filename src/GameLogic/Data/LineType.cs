/*
 * Tells a row from a column.
 */
namespace GameLogic
{
	public enum LineType
	{
		Row,
		Column,
	}
}
