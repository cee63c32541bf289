/*
 * Shows a localized greeting with the profile's name put into it. SetGreetingText stores the name,
 * shows the text and fills it in. RefreshLocalization can run again after a language change to
 * redo the substitution. HideGreetingText clears the name, so later refreshes leave the hidden
 * text alone.
 */
using DataBaseLib;
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
	// greets the current profile by name in the main menu
	public class GreetingPanel : WindowPanelGui
	{
		private const string PlayerNameToken = "{player_name}";

		private readonly ILocalizer Localizer;
		private readonly TextGui GreetingText;
		private string PlayerName;

		private GreetingPanel(ILocalizer localizer, GameObject gameObject)
			: base(gameObject)
		{
			Localizer = localizer;
			GreetingText = new TextGui(GetChild("GreetingText"));
		}

		public static GreetingPanel Find(ILocalizer localizer)
		{
			return new GreetingPanel(localizer, RenderHelper.Find("GreetingPanel"));
		}

		public void SetGreetingText(string playerName)
		{
			PlayerName = playerName;
			GreetingText.SetActive(true);
			RefreshLocalization();
		}

		public void HideGreetingText()
		{
			PlayerName = null;
			GreetingText.SetActive(false);
		}

		public void RefreshLocalization()
		{
			// A null name means the greeting is hidden, so a refresh after HideGreetingText
			// changes nothing.
			if (PlayerName != null)
			{
				// Replace swaps every occurrence of the token for the name.
				GreetingText.SetText(Localizer.GetLocalizedText(LocalizedTextType.Greeting).Replace(PlayerNameToken, PlayerName));
			}
		}

		public Font GetFont()
		{
			return RenderHelper.GetComponentReliable<Text>(GreetingText.GameObject).font;
		}
	}
}
