/*
 * Runs a palette editing panel found under "Canvas", holding one button per palette slot (each
 * tinted from PaletteData), three color input fields, and set, select and close buttons.
 * SetListener sends every click to an IListener. OnColorButtonClick records the chosen slot, moves
 * the selection marker onto that slot's button and loads the slot's red, green and blue values
 * into the fields. OnSetColorButtonClick writes the field values back into that slot as an opaque
 * color and retints its button. The selection starts empty, so setting does nothing until a slot
 * has been chosen.
 */
using UnityEngine;
using UnityEngine.Events;
using Utils;
using DataBaseLib;

namespace GameLogic
{
	public class PalettePanelGui : GameObjectGui
	{
		private readonly PaletteData PaletteData;
		private readonly GameObjectGui Selection;
		private readonly Array1<PaletteSlot, ButtonGui> ColorButton;
		private readonly ColorInputFieldGui RedInputFieldGui;
		private readonly ColorInputFieldGui GreenInputFieldGui;
		private readonly ColorInputFieldGui BlueInputFieldGui;
		private readonly ButtonGui SetButton;
		private readonly ButtonGui SelectButton;
		private readonly ButtonGui CloseButton;

		/// <summary>
		/// Empty from construction until the first OnColorButtonClick, and OnSetColorButtonClick
		/// checks IsJust before using it.
		/// </summary>
		public Maybe<Index1<PaletteSlot>> SelectedColorButtonIndex { get; private set; }
		private ButtonGui SelectedColorButton;
		

		public PalettePanelGui(PaletteData paletteData, GameObject gameObject) : base(gameObject)
		{
			PaletteData = paletteData;
			Selection = new GameObjectGui(GetChild("Selection"));
			SetButton = new ButtonGui(GetChild("SetColorButton"));
			SelectButton = new ButtonGui(GetChild("SelectButton"));
			CloseButton = new ButtonGui(GetChild("CloseButton"));
			
			// Sized by SetInfoHelper.PaletteSlot; each button is tinted as it is created, so the
			// stored colors show at once.
			ColorButton = new Array1<PaletteSlot, ButtonGui>(SetInfoHelper.PaletteSlot);
			foreach (var index1 in ColorButton.TraverseIndex())
			{
				// Each button is looked up by the child name "ColorButton_" followed by the slot's
				// index value.
				ColorButton.Set(index1, new ButtonGui(GetChild($"ColorButton_{index1.Value}")));
				RefreshButtonColor(index1);
			}

			RedInputFieldGui = new ColorInputFieldGui(GetChild("RedInputField"));
			GreenInputFieldGui = new ColorInputFieldGui(GetChild("GreenInputField"));
			BlueInputFieldGui = new ColorInputFieldGui(GetChild("BlueInputField"));
			
			// Hides the marker to match the empty selection set next.
			Selection.SetActive(false);
			SelectedColorButtonIndex.SetToNull();
		}

		public void SetListener(IListener listener)
		{
			foreach (var pair in ColorButton.TraverseWithIndex())
			{
				var index1 = pair.Index; // cached this value because of closure
				pair.Object.SetClickAction(() => listener.OnPaletteColorButtonClick(index1));
			}

			// These three take no argument and are bound directly as method groups.
			SetButton.SetClickAction(listener.OnPaletteSetColorButtonClick);
			CloseButton.SetClickAction(listener.OnPaletteCloseButtonClick);
			SelectButton.SetClickAction(listener.OnPaletteSelectButtonClick);
		}

		public static PalettePanelGui Find(PaletteData paletteData)
		{
			// Needs a "PalettePanel" child under the object named "Canvas".
			var gameObject = RenderHelper.GetChild(RenderHelper.Find("Canvas"), "PalettePanel");

			return new PalettePanelGui(paletteData, gameObject);
		}

		private void RefreshButtonColor(Index1<PaletteSlot> index1)
		{
			ColorButton.Get(index1).SetImageColor(PaletteData.GetColor(index1));
		}

		public void OnSetColorButtonClick()
		{
			if (SelectedColorButtonIndex.IsJust)
			{
				// Alpha is fixed at 1, so the slot's previous alpha is replaced.
				PaletteData.SetColor(SelectedColorButtonIndex.Value, 
					new Color(RedInputFieldGui.GetValue(), GreenInputFieldGui.GetValue(), BlueInputFieldGui.GetValue(), 1));
				// Retints only the edited slot's button.
				RefreshButtonColor(SelectedColorButtonIndex.Value);
			}
		}

		public void OnColorButtonClick(Index1<PaletteSlot> index1)
		{
			SelectedColorButton = ColorButton.Get(index1);
			SelectedColorButtonIndex = ArrayHelper.Just(index1);
			Vector2 position = SelectedColorButton.GetVirtualPosition();
			Selection.SetVirtualPosition(position);
			Selection.SetActive(true);
			
			Color color = PaletteData.GetColor(index1);
			// Only r, g and b get fields, so alpha is not shown.
			RedInputFieldGui.SetValue(color.r);
			GreenInputFieldGui.SetValue(color.g);
			BlueInputFieldGui.SetValue(color.b);

			RefreshButtonColor(index1);
		}

		public Index1<PaletteSlot> GetSelectedColorCrystal()
		{
			// Returns the slot last chosen through OnColorButtonClick.
			return SelectedColorButtonIndex.Value;
		}
		
		/// <summary>
		/// SetListener binds each method to its button, and color buttons pass their own slot
		/// index.
		/// </summary>
		public interface IListener
		{
			void OnPaletteCloseButtonClick();
			void OnPaletteColorButtonClick(Index1<PaletteSlot> index1);
			void OnPaletteSetColorButtonClick();
			void OnPaletteSelectButtonClick();
		}
	}
}
