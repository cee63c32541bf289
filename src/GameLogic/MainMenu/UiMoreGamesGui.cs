/*
 * A window listing other games. Init finds the buttons GameButton_1, GameButton_2 and so on, one
 * per Games entry, and sets their titles. SetListener then makes each button pass its entry's Url
 * to the listener. Init has to run before SetListener, because SetListener wires only buttons
 * already in GameButtonList.
 */
using System.Collections.Generic;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// the studio's other games, each button opens its page
	public class UiMoreGamesGui : WindowPanelGui
	{
		/// <summary>
		/// Titles are shown unchanged in every language, and each Url is sent to the listener when
		/// its button is clicked.
		/// </summary>
		private static readonly (string Title, string Url)[] Games =
		{
			("Travel Mosaics 2: Roman Holiday", "https://store.steampowered.com/search/?term=Travel+Mosaics+2"),
			("Travel Mosaics 3: Tokyo Animated", "https://store.steampowered.com/search/?term=Travel+Mosaics+3"),
			("Travel Mosaics 4: Adventures in Rio", "https://store.steampowered.com/search/?term=Travel+Mosaics+4"),
		};

		private readonly List<ButtonGui> GameButtonList = new List<ButtonGui>();
		private readonly ButtonGui HideButton;

		private UiMoreGamesGui(GameObject gameObject)
			: base(gameObject)
		{
			HideButton = new ButtonGui(GetChild("HideButton"));
		}

		public static UiMoreGamesGui Find(StateMachineData stateMachineData)
		{
			return new UiMoreGamesGui(RenderHelper.Find("UiMoreGamesGui"));
		}

		public void Init()
		{
			foreach (var pair in Games.TraverseWithIndex())
			{
				// Button names count from 1, so the entry at index 0 uses GameButton_1.
				var button = new ButtonGui(GetChild("GameButton_" + (pair.Index + 1)));
				button.SetText(pair.Object.Title);
				GameButtonList.Add(button);
			}
		}

		public void SetListener(IListener listener)
		{
			foreach (var pair in GameButtonList.TraverseWithIndex())
			{
				// The Url is read into a local so each lambda keeps its own entry.
				var url = Games[pair.Index].Url;
				pair.Object.SetClickAction(() => listener.OnMoreGamesButtonClick(url), SoundType.Select2);
			}
			HideButton.SetClickAction(listener.OnMoreGamesHideClick, SoundType.Select2);
		}

		public void RefreshLocalization()
		{
			// the games keep their titles in every language
		}

		public interface IListener
		{
			void OnMoreGamesButtonClick(string url);
			void OnMoreGamesHideClick();
		}
	}
}
