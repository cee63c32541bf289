/*
 * Drives the world-space canvas on the grid. Each LevelColorSlot index gets a ButtonGui, found
 * with the mode and eye buttons as children of the canvas prefab by name. SetListener routes
 * clicks and eye hover to an IListener. The Set methods toggle the Selection, Completed and Flash
 * children of the colour buttons. OnUpdate, called each frame, follows
 * MosaicEyeController.ButtonsAvailable and makes the flash colour blink.
 */
using System.Linq;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// The world-space canvas on the grid: a button per level colour, the colour/dot mode switch and the eye (picture only while hovered).
	public class MosaicGridCanvas : GameObjectGui
	{
		public interface IListener
		{
			void OnColorButtonClick(Index1<LevelColorSlot> index);
			void OnGridSwitchModeClick();
			void OnGridEyeStartOver();
			void OnGridEyeEndOver();
		}

		private readonly MosaicEyeController MosaicEyeController;
		private readonly Array1<LevelColorSlot, ButtonGui> ColorButton;
		private readonly ButtonGui ModeButton;
		private readonly GameObjectGui ColorModeIcon;
		private readonly GameObjectGui DotModeIcon;
		private readonly ButtonGui EyeButton;
		private VersionBool ButtonsAvailable;
		private Maybe<Index1<LevelColorSlot>> FlashColorIndex;
		private float Time;

		private MosaicGridCanvas(MosaicEyeController mosaicEyeController, GameObject gameObject)
			: base(gameObject)
		{
			MosaicEyeController = mosaicEyeController;
			ColorButton = new Array1<LevelColorSlot, ButtonGui>(SetInfoHelper.LevelColorSlot);
			foreach (var index in ColorButton.TraverseIndex())
			{
				// Children are named by slot value: slot 2 is "ColorButton_2".
				ColorButton[index] = new ButtonGui(GetChild("ColorButton_" + index.Value));
			}
			ModeButton = new ButtonGui(GetChild("ModeButton"));
			ColorModeIcon = new GameObjectGui(ModeButton.GetChild("ColorMode"));
			DotModeIcon = new GameObjectGui(ModeButton.GetChild("DotMode"));
			EyeButton = new ButtonGui(GetChild("EyeButton"));

			// laid out in hundredths of a cell from the grid corner: a column left of the row clues
			GameObject.transform.localScale = RenderHelper.FloatToScale(GridHelper.CellSize / 100);
			foreach (var pair in ColorButton.TraverseWithIndex())
			{
				// Buttons run downwards 120 apart by internal slot index: 0 at y 0, 1 at -120, 2
				// at -240. The eye button sits at 120 and the mode button at 240, above them.
				pair.Object.SetVirtualPosition(new Vector2(-1000, -120 * SetInfoHelper.LevelColorSlot.GetInternalIndex(pair.Index)));
			}
			ModeButton.SetVirtualPosition(new Vector2(-1000, 240));
			EyeButton.SetVirtualPosition(new Vector2(-1000, 120));
		}

		public static MosaicGridCanvas Create(IStateMachineShowTooltipPanel stateMachine, MosaicEyeController mosaicEyeController, GameObject gridGameObject)
		{
			var gui = new MosaicGridCanvas(mosaicEyeController, RenderHelper.CreateGameObject("Gui/MosaicGridCanvas"));
			gui.SetParent(gridGameObject);
			return gui;
		}

		public void SetListener(IListener listener)
		{
			foreach (var pair in ColorButton.TraverseWithIndex())
			{
				// Each click lambda captures its own slot index.
				var index = pair.Index;
				pair.Object.SetClickAction(() => listener.OnColorButtonClick(index));
			}
			ModeButton.SetClickAction(listener.OnGridSwitchModeClick);
			// hovering the eye shows only the picture
			var eyePointer = EyeButton.GameObject.GetComponent<PointerEventMono>();
			// The component's existing enter and exit handlers are captured and called first, so
			// the listener is added to them and does not replace them.
			var onEnter = eyePointer.OnEnter;
			var onExit = eyePointer.OnExit;
			eyePointer.OnEnter = () =>
			{
				onEnter();
				listener.OnGridEyeStartOver();
			};
			eyePointer.OnExit = () =>
			{
				onExit();
				listener.OnGridEyeEndOver();
			};
		}

		public void SetMode(ClickMode clickMode)
		{
			// At most one icon is active; a mode other than SetColor or SetDot hides both.
			ColorModeIcon.SetActive(clickMode == ClickMode.SetColor);
			DotModeIcon.SetActive(clickMode == ClickMode.SetDot);
		}

		// A colour that the level does not use has no button.
		public void SetColorButton(Index1<LevelColorSlot> index, Color color, bool visible, bool completed)
		{
			ColorButton[index].SetActive(visible);
			ColorButton[index].SetImageColor(color);
			// Setting a button also resets its Completed mark, so a visible but unfinished colour
			// loses a stale mark.
			SetColorCompleted(index, completed);
		}

		public void SetColorCompleted(Index1<LevelColorSlot> index, bool completed)
		{
			RenderHelper.GetChild(ColorButton[index].GameObject, "Completed").SetActive(completed);
		}

		public void SetSelectedColor(Index1<LevelColorSlot> selectedIndex)
		{
			foreach (var pair in ColorButton.TraverseWithIndex())
			{
				// Only the matching slot shows Selection; an index matching no slot clears them
				// all.
				RenderHelper.GetChild(pair.Object.GameObject, "Selection").SetActive(pair.Index == selectedIndex);
			}
		}

		public void SetFlashColor(Maybe<Index1<LevelColorSlot>> colorIndex)
		{
			// Only stored here; OnUpdate does the blinking.
			FlashColorIndex = colorIndex;
		}

		public void OnUpdate(float elapse)
		{
			// Accumulated time drives the blink phase.
			Time += elapse;

			ButtonsAvailable.Set(MosaicEyeController.ButtonsAvailable);
			// Interactability is updated only when Changed reports a change, not on every frame.
			if (ButtonsAvailable.Changed)
			{
				foreach (var button in ColorButton.Concat(new[] { ModeButton }))
				{
					button.SetInteractable(ButtonsAvailable.CurrentValue);
				}
			}

			foreach (var pair in ColorButton.TraverseWithIndex())
			{
				// The flashing slot is lit in the first half of each second: Time 3.2 gives 0.2,
				// lit; Time 3.7 gives 0.7, off. With no flash colour set, every Flash child is
				// off.
				var flash = FlashColorIndex.IsJust && FlashColorIndex.Value == pair.Index && Helper.Mod(Time, 1f) < 0.5f;
				RenderHelper.GetChild(pair.Object.GameObject, "Flash").SetActive(flash);
			}
		}
	}
}
