/*
 * Lists the two position modificator kinds, Wave and Impact.
 */
namespace GameLogic
{
	public enum PositionModificatorType
	{
		Wave,
		Impact,
	}
}
