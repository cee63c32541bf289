/*
 * Builds one cell of a level box picture from the Gui/PictureColorGui prefab and picks the crystal
 * sprite by palette number. It is placed on a 10-unit grid under the parent. While over is true,
 * OnUpdate pulses the scale with a phase that shifts along the diagonals.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	// one coloured cell of a level box picture; it sparkles while the pointer is over the box
	public class PictureColorGui : ImageGui
	{
		private const float CellSize = 10f;
		private readonly float Phase;

		private PictureColorGui(float phase, GameObject gameObject)
			: base(gameObject)
		{
			Phase = phase;
		}

		public static PictureColorGui Create(SpriteReferenceMono sprites, Index1<PaletteSlot> color, GameObjectGui parent, Index2<LevelGrid> cell)
		{
			var gameObject = RenderHelper.CreateGameObject("Gui/PictureColorGui");
			// The phase grows 0.4 radians per row and per column, so cells on one anti-diagonal
			// pulse together.
			var gui = new PictureColorGui((cell.Row + cell.Column) * 0.4f, gameObject);
			gui.SetSprite(sprites.GetSprite("color_crystal_" + Helper.Digit2(color.Value)));
			gui.SetParent(parent);
			// Rows go downwards: row 2, column 3 sits at (30, -20).
			gui.SetVirtualPosition(new Vector2(cell.Column * CellSize, -cell.Row * CellSize));
			return gui;
		}

		public void OnUpdate(float time, bool over)
		{
			// At 6 radians per second one pulse takes about 1.05 seconds, and the scale ranges
			// from 0.85 to 1.15.
			var scale = over ? 1f + 0.15f * Mathf.Sin(time * 6f + Phase) : 1f;
			SetScale(scale, scale);
		}
	}
}
