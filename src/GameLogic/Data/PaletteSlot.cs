namespace GameLogic
{
	// the colours of palette.txt (sprites color_crystal_NN, buttons ColorButton_N)
	public class PaletteSlot : SetInfo1<PaletteSlot>
	{
		public PaletteSlot() : base(10, 1) { }
	}
}
