namespace GameLogic
{
	// the colours of a level (color1..color4 in a level file); each one refers to a PaletteSlot; 0 is an empty cell
	public class LevelColorSlot : SetInfo1<LevelColorSlot>
	{
		public LevelColorSlot() : base(4, 1) { }

		public static Index1<LevelColorSlot> EmptyColor()
		{
			return new Index1<LevelColorSlot>(0);
		}
	}
}
