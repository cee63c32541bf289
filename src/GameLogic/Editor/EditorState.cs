/*
 * Draws the editor with Unity's immediate-mode GUI on each OnGui call, so every button is drawn
 * and reports its click in the same pass. The selected level and the one selected before it, the
 * swap partner, are kept as LevelPair fields. Painting writes CurrentColor into the level's
 * CellColor grid. The palette panel is found once in the constructor and calls back through
 * PalettePanelGui.IListener to set which palette colour a level colour uses.
 */
using System.Linq;
using UnityEngine;

namespace GameLogic
{
	// the level editor: choose a level, paint its cells, set its colours from the palette, manage and save the levels, test-play
	public class EditorState : State, PalettePanelGui.IListener
	{
		private const int LevelButtonsPerRow = 8;

		private readonly PalettePanelGui PalettePanelGui;
		private readonly InputFieldGui NameInputField;
		private LevelPair CurrentLevel;
		private LevelPair SwapLevel;
		private Index1<LevelColorSlot> CurrentColor = SetInfoHelper.LevelColorSlot.MinIndex;

		public EditorState(StateMachineData stateMachineData, IStateMachine stateMachine)
			: base(stateMachineData, stateMachine)
		{
			PalettePanelGui = PalettePanelGui.Find(stateMachineData.PaletteData);
			PalettePanelGui.SetListener(this);
			PalettePanelGui.SetActive(false);
			NameInputField = new InputFieldGui(RenderHelper.Find("EditorNameInputField"));
			// An empty level list gives null, which leaves no current level and an empty name
			// field.
			SelectLevel(LevelDataBase.LevelList.FirstOrDefault());
		}

		private LevelDataBase LevelDataBase
		{
			get { return StateMachineData.LevelDataBase; }
		}

		private void SelectLevel(LevelNumber levelNumber)
		{
			// The level shown until now becomes the swap partner, so Swap exchanges the current
			// level with the one selected just before it.
			SwapLevel = CurrentLevel;
			CurrentLevel = levelNumber == null ? null : LevelDataBase.Get(levelNumber);
			NameInputField.SetText(CurrentLevel == null ? string.Empty : CurrentLevel.LevelName);
		}

		public override void OnGui()
		{
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Main menu"))
			{
				StateMachine.SetMainMenuState();
			}
			if (GUILayout.Button("Save"))
			{
				LevelDataBase.Save();
			}
			if (GUILayout.Button("Create"))
			{
				CreateLevel();
			}
			GUILayout.EndHorizontal();
			var levelList = LevelDataBase.LevelList.ToList();
			// Levels are drawn in rows of LevelButtonsPerRow: 20 levels give rows of 8, 8 and 4.
			for (var i = 0; i < levelList.Count; i += LevelButtonsPerRow)
			{
				GUILayout.BeginHorizontal();
				foreach (var levelNumber in levelList.Skip(i).Take(LevelButtonsPerRow))
				{
					if (GUILayout.Button(LevelDataBase.Get(levelNumber).LevelName))
					{
						SelectLevel(levelNumber);
					}
				}
				GUILayout.EndHorizontal();
			}
			if (CurrentLevel != null)
			{
				OnLevelGui(CurrentLevel.LevelNumber, CurrentLevel.LevelData);
			}
		}

		private void OnLevelGui(LevelNumber levelNumber, LevelData levelData)
		{
			GUILayout.Label(string.Format("Level {0}, colour {1}, swap with {2}", CurrentLevel.LevelName, CurrentColor, SwapLevel == null ? "-" : SwapLevel.LevelName));
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Test"))
			{
				// Test-play gives the mosaic a FakeMosaicProfileManager, so its profile calls do
				// not reach ProfileManager.
				StateMachine.SetMosaicState(levelNumber, new FakeMosaicProfileManager());
			}
			if (GUILayout.Button("Rename"))
			{
				LevelDataBase.Rename(levelNumber, NameInputField.Text);
			}
			if (GUILayout.Button("Move up"))
			{
				LevelDataBase.Move(levelNumber, -1);
			}
			if (GUILayout.Button("Move down"))
			{
				LevelDataBase.Move(levelNumber, 1);
			}
			// Short-circuit: without a swap partner the Swap button is not drawn.
			if (SwapLevel != null && GUILayout.Button("Swap"))
			{
				LevelDataBase.Swap(levelNumber, SwapLevel.LevelNumber);
			}
			// The click is only stored here and handled after EndHorizontal, so the horizontal
			// group is closed before the early return; levelData belongs to the removed level, so
			// nothing below may draw it.
			var remove = GUILayout.Button("Remove");
			GUILayout.EndHorizontal();
			if (remove)
			{
				LevelDataBase.Remove(levelNumber);
				SelectLevel(LevelDataBase.LevelList.FirstOrDefault());
				// Cleared after SelectLevel, which would otherwise keep the removed level as the
				// swap partner.
				SwapLevel = null;
				return;
			}
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Empty"))
			{
				CurrentColor = LevelColorSlot.EmptyColor();
			}
			foreach (var colorIndex in SetInfoHelper.LevelColorSlot)
			{
				// Each colour button is tinted with the palette colour of that level colour, and
				// the tint is reset to white afterwards.
				GUI.backgroundColor = GetColor(levelData, colorIndex);
				if (GUILayout.Button("Color " + colorIndex))
				{
					CurrentColor = colorIndex;
				}
			}
			GUI.backgroundColor = Color.white;
			if (GameplayHelper.NotEmptyColor(CurrentColor) && GUILayout.Button("Palette"))
			{
				PalettePanelGui.SetActive(true);
			}
			GUILayout.EndHorizontal();
			foreach (var row in levelData.LevelGrid.LevelRow)
			{
				GUILayout.BeginHorizontal();
				foreach (var column in levelData.LevelGrid.LevelColumn)
				{
					var cellCoord = levelData.LevelGrid.GetIndex(row, column);
					GUI.backgroundColor = GetColor(levelData, levelData.CellColor.Get(cellCoord));
					if (GUILayout.Button(row + ":" + column, GUILayout.Width(40)))
					{
						// The cell takes the chosen level colour, or index 0 after Empty; colour
						// usage is recounted and the level is flagged as changed.
						levelData.CellColor.Set(cellCoord, CurrentColor);
						levelData.RecalculateColorUsage();
						levelData.ExistChanges = true;
					}
				}
				GUILayout.EndHorizontal();
			}
			GUI.backgroundColor = Color.white;
		}

		private Color GetColor(LevelData levelData, Index1<LevelColorSlot> colorIndex)
		{
			// Level colour goes to a palette slot through ColorCrystalArray, then to a Color
			// through PaletteData; the empty colour shows as white.
			return GameplayHelper.NotEmptyColor(colorIndex) ? StateMachineData.PaletteData.GetColor(levelData.ColorCrystalArray.Get(colorIndex)) : Color.white;
		}

		// the first level number that has no level yet
		private void CreateLevel()
		{
			// Levels outer, sublevels inner: if 1_1 to 1_8 exist and 2_1 does not, 2_1 is created
			// and selected; when every number exists nothing happens.
			foreach (var levelIndex in SetInfoHelper.LevelSet)
			{
				foreach (var sublevelIndex in SetInfoHelper.SublevelSet)
				{
					var levelNumber = new LevelNumber(levelIndex, sublevelIndex);
					if (!LevelDataBase.Exist(levelNumber))
					{
						LevelDataBase.Create(levelNumber);
						SelectLevel(levelNumber);
						return;
					}
				}
			}
		}

		public void OnPaletteColorButtonClick(Index1<PaletteSlot> index1)
		{
			PalettePanelGui.OnColorButtonClick(index1);
		}

		public void OnPaletteSetColorButtonClick()
		{
			PalettePanelGui.OnSetColorButtonClick();
		}

		// the current level colour takes the selected palette colour
		public void OnPaletteSelectButtonClick()
		{
			// With no level, an empty colour or no palette button selected, nothing changes and
			// the panel stays open.
			if (CurrentLevel != null && GameplayHelper.NotEmptyColor(CurrentColor) && PalettePanelGui.SelectedColorButtonIndex.IsJust)
			{
				CurrentLevel.LevelData.ColorCrystalArray.Set(CurrentColor, PalettePanelGui.GetSelectedColorCrystal());
				CurrentLevel.LevelData.ExistChanges = true;
				PalettePanelGui.SetActive(false);
			}
		}

		public void OnPaletteCloseButtonClick()
		{
			PalettePanelGui.SetActive(false);
		}
	}
}
