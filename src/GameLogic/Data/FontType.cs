/*
 * Three font kinds, numbered 0 to 2 by declaration order.
 */
namespace GameLogic
{
	public enum FontType
	{
		TextSmall,
		TextMedium,
		Number,
	}
}
