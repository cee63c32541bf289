/*
 * Does nothing unless cheats are enabled; when they are, it reports cheat key presses and, during
 * an IMGUI pass, draws a button that opens or closes the current state's cheat panel.
 */
using UnityEngine;

namespace GameLogic
{
	// the cheat panel (IMGUI) of the current state and the cheat keys
	public class CheatManager
	{
		public readonly bool CheatEnabled;
		public readonly bool SuperCheatEnabled;
		private bool CheatPanelVisible;

		public CheatManager(bool cheatEnabled, bool superCheatEnabled)
		{
			CheatEnabled = cheatEnabled;
			SuperCheatEnabled = superCheatEnabled;
		}

		public bool GetCheatKeyDown(KeyCode key)
		{
			return CheatEnabled && Input.GetKeyDown(key);
		}

		public void OnGui(State state)
		{
			if (!CheatEnabled)
				return;
			if (GUILayout.Button(CheatPanelVisible ? "Hide cheats" : "Cheats", GUILayout.Width(180), GUILayout.Height(50)))
				CheatPanelVisible = !CheatPanelVisible;
			// The panel also closes when the state's OnCheatGui returns true.
			if (CheatPanelVisible && state.OnCheatGui())
				CheatPanelVisible = false;
		}
	}
}
