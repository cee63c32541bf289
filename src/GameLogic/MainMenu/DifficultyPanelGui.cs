/*
 * A window with one button per gameplay mode: clicking a button reports that mode to the listener,
 * and Show marks the current mode before fading the window in.
 */
using System.Collections.Generic;
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// chooses the gameplay mode: one button per mode, the current one marked
	public class DifficultyPanelGui : WindowPanelGui
	{
		private static readonly GameplayMode[] Modes = { GameplayMode.Easy, GameplayMode.Normal, GameplayMode.Expert };

		private readonly Dictionary<GameplayMode, ButtonGui> ModeButton = new Dictionary<GameplayMode, ButtonGui>();

		private DifficultyPanelGui(GameObject gameObject)
			: base(gameObject)
		{
			foreach (var mode in Modes)
			{
				// Each button is looked up by the mode name plus "Button", for example
				// "EasyButton" for GameplayMode.Easy.
				ModeButton.Add(mode, new ButtonGui(GetChild(mode + "Button")));
			}
		}

		public static DifficultyPanelGui Find(StateMachineData stateMachineData, IStateMachineShowTooltipPanel stateMachine)
		{
			return new DifficultyPanelGui(RenderHelper.Find("DifficultyPanelGui"));
		}

		public void SetListener(IListener listener)
		{
			foreach (var pair in ModeButton)
			{
				// Copying the mode into a local gives each click lambda its own mode to report.
				var mode = pair.Key;
				pair.Value.SetClickAction(() => listener.OnDifficultyWindowClose(mode), SoundType.Select2);
			}
		}

		public void Show(GameplayMode current)
		{
			foreach (var pair in ModeButton)
			{
				// The Selection child is shown only on the current mode's button and hidden on the
				// others.
				new GameObjectGui(pair.Value.GetChild("Selection")).SetActive(pair.Key == current);
			}
			SetVisible(true);
		}

		public void RefreshLocalization()
		{
			// the mode buttons are pictures: no text to translate
		}

		public interface IListener
		{
			void OnDifficultyWindowClose(GameplayMode gameplayMode);
		}
	}
}
