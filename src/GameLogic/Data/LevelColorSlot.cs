using Utils;

namespace GameLogic
{
	// the colours of a level (color1..color4 in a level file); each one refers to a PaletteSlot
	public class LevelColorSlot : SetInfo1<LevelColorSlot>
	{
		private const int EmptyColorValue = 0;

		public LevelColorSlot() : base(4, 1) { }

		public static Index1<LevelColorSlot> EmptyColor()
		{
			return new Index1<LevelColorSlot>(EmptyColorValue);
		}
	}
}
