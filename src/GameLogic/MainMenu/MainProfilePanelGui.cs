/*
 * The profile list inside the profile window: one button per profile slot, found as children named
 * ProfileButton_ plus the slot index, and Create, Remove and OK buttons. SetListener sends slot,
 * Remove and OK clicks to the profile listener and Create clicks to an action supplied by the
 * caller. SetProfile and the enable methods then control what each button shows and whether it can
 * be pressed.
 */
using System;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// the profile list: one button per profile slot, Create, Remove and OK
	public class MainProfilePanelGui : GameObjectGui
	{
		private readonly Array1<ProfileSet, ButtonGui> ProfileButton;
		private readonly ButtonGui CreateButton;
		private readonly ButtonGui RemoveButton;
		private readonly ButtonGui OkButton;

		public MainProfilePanelGui(GameObject gameObject)
			: base(gameObject)
		{
			ProfileButton = new Array1<ProfileSet, ButtonGui>(SetInfoHelper.ProfileSet);
			// There is one button per index of the profile set, so the scene needs a
			// ProfileButton_ child for every slot.
			foreach (var index in ProfileButton.TraverseIndex())
			{
				ProfileButton[index] = new ButtonGui(GetChild("ProfileButton_" + index));
			}
			CreateButton = new ButtonGui(GetChild("CreateButton"));
			RemoveButton = new ButtonGui(GetChild("RemoveButton"));
			OkButton = new ButtonGui(GetChild("OkButton"));
		}

		public void SetListener(ProfilePanelGui.IListener listener, Action onCreateButtonClick)
		{
			foreach (var pair in ProfileButton.TraverseWithIndex())
			{
				var index = pair.Index;
				// The index is copied into a local so each slot button reports its own slot.
				pair.Object.SetClickAction(() => listener.OnProfileProfileButtonClick(index), SoundType.Select2);
			}
			CreateButton.SetClickAction(onCreateButtonClick, SoundType.Select2);
			RemoveButton.SetClickAction(listener.OnProfileRemoveButtonClick, SoundType.Select2);
			OkButton.SetClickAction(listener.OnProfileOkButtonClick, SoundType.Select2);
		}

		// a null name is an empty slot
		public void SetProfile(Index1<ProfileSet> index, string playerName, bool selected)
		{
			var button = ProfileButton[index];
			button.SetText(playerName ?? string.Empty);
			// An empty slot cannot be pressed and never shows the Selection mark, even when
			// selected is true.
			button.SetInteractable(playerName != null);
			new GameObjectGui(button.GetChild("Selection")).SetActive(selected && playerName != null);
		}

		public void SetEnableCreateButton(bool enable)
		{
			CreateButton.SetInteractable(enable);
		}

		// OK and Remove need a current profile
		public void SetEnableOk(bool enable)
		{
			OkButton.SetInteractable(enable);
			RemoveButton.SetInteractable(enable);
		}

		public void RefreshLocalization(ILocalizer localizer)
		{
			OkButton.SetText(localizer.GetLocalizedText(LocalizedTextType.NotificationCommon01));
		}
	}
}
