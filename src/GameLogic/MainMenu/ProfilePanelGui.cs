/*
 * A window that shows either the profile list or a new-profile form: ShowNewProfilePanel activates
 * one, deactivates the other and clears the error text. The listener suggests a default name,
 * checks the typed name and receives the accepted one. Create on the list opens the form with
 * Cancel, and CreateNewProfile opens it without Cancel. SetListener has to run before the form
 * opens, because OpenNewProfile and OnCreateButtonClick use the stored listener.
 */
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// the profiles: the list (MainProfilePanelGui) and the new profile's name
	public class ProfilePanelGui : WindowPanelGui
	{
		private readonly ILocalizer Localizer;
		private readonly TextGui Caption;
		public readonly MainProfilePanelGui MainProfilePanelGui;
		private readonly GameObjectGui NewProfilePanel;
		private readonly InputFieldGui NameInputField;
		private readonly TextGui ErrorText;
		private readonly ButtonGui CreateButton;
		private readonly ButtonGui CancelButton;
		private IListener Listener;

		public enum CreateProfileResult
		{
			Ok,
			Empty,
			ExistName,
		}

		private ProfilePanelGui(ILocalizer localizer, GameObject gameObject)
			: base(gameObject)
		{
			Localizer = localizer;
			Caption = new TextGui(GetChild("Caption"));
			MainProfilePanelGui = new MainProfilePanelGui(GetChild("MainProfilePanel"));
			NewProfilePanel = new GameObjectGui(GetChild("NewProfilePanel"));
			NameInputField = new InputFieldGui(NewProfilePanel.GetChild("NameInputField"));
			ErrorText = new TextGui(NewProfilePanel.GetChild("ErrorText"));
			CreateButton = new ButtonGui(NewProfilePanel.GetChild("CreateButton"));
			CancelButton = new ButtonGui(NewProfilePanel.GetChild("CancelButton"));
			// The window starts on the list, with the form hidden.
			ShowNewProfilePanel(false);
		}

		public static ProfilePanelGui Find(IStateMachineShowTooltipPanel stateMachine, StateMachineData stateMachineData)
		{
			return new ProfilePanelGui(stateMachineData, RenderHelper.Find("ProfilePanelGui"));
		}

		public void SetListener(IListener listener)
		{
			Listener = listener;
			MainProfilePanelGui.SetListener(listener, () => OpenNewProfile(true));
			CreateButton.SetClickAction(OnCreateButtonClick, SoundType.Select2);
			CancelButton.SetClickAction(() => ShowNewProfilePanel(false), SoundType.Select2);
		}

		/// <summary>
		/// Every show or hide also closes the form, so the window opens again on the list.
		/// </summary>
		public void SetVisible(bool visible)
		{
			base.SetVisible(visible);
			ShowNewProfilePanel(false);
		}

		// the first start: no profile yet, a name must be given
		public void CreateNewProfile()
		{
			// The base call only fades the window in; the form is opened on the next line.
			base.SetVisible(true);
			OpenNewProfile(false);
		}

		private void OpenNewProfile(bool canCancel)
		{
			// The name field is prefilled with the listener's suggested name.
			NameInputField.SetText(Listener.GetNewPlayerName());
			// Without Cancel, the player can leave the form only by creating a valid profile.
			CancelButton.SetActive(canCancel);
			ShowNewProfilePanel(true);
		}

		private void ShowNewProfilePanel(bool visible)
		{
			ErrorText.SetActive(false);
			NewProfilePanel.SetActive(visible);
			MainProfilePanelGui.SetActive(!visible);
		}

		private void OnCreateButtonClick()
		{
			var playerName = NameInputField.Text;
			var result = Listener.CheckPlayerName(playerName);
			if (result == CreateProfileResult.Ok)
			{
				// On success the window is hidden first, and then the listener receives the name.
				SetVisible(false);
				Listener.OnProfileCreateButtonClick(playerName);
			}
			else
			{
				// Any result other than Ok or Empty, which leaves ExistName, shows the name-taken
				// message; the window and the form stay open so the player can try again.
				ErrorText.SetText(Localizer.GetLocalizedText(result == CreateProfileResult.Empty ? LocalizedTextType.ProfileNameEmpty : LocalizedTextType.ProfileNameExist));
				ErrorText.SetActive(true);
			}
		}

		public void RefreshLocalization()
		{
			Caption.SetText(Localizer.GetLocalizedText(LocalizedTextType.ProfileButton));
			MainProfilePanelGui.RefreshLocalization(Localizer);
		}

		public interface IListener
		{
			void OnProfileProfileButtonClick(Index1<ProfileSet> index);
			void OnProfileOkButtonClick();
			void OnProfileRemoveButtonClick();
			string GetNewPlayerName();
			CreateProfileResult CheckPlayerName(string playerName);
			void OnProfileCreateButtonClick(string playerName);
		}
	}
}
