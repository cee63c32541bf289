/*
 * A confirmation panel with a text, OK and Cancel, found by name and kept across scene loads. Show
 * sets the text and both actions, makes the panel visible and starts the button animations. Each
 * button hides the panel before calling its action. OnUpdate must run each frame to drive the
 * panel and button animations.
 */
using System;
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// the confirm dialogue of IStateMachine.ShowDialoguePanel: a text, OK and Cancel
	public class DialoguePanelGui : WindowPanelGui
	{
		private readonly TextGui Text;
		private readonly AnimButtonGui OkButton;
		private readonly AnimButtonGui CancelButton;
		private Action OkAction;
		private Action CancelAction;

		private DialoguePanelGui(GameObject gameObject)
			: base(gameObject)
		{
			Text = new TextGui(GetChild("Text"));
			OkButton = new AnimButtonGui(GetChild("OkButton"));
			CancelButton = new AnimButtonGui(GetChild("CancelButton"));
			// Both buttons click with the Select2 sound.
			OkButton.SetClickAction(OnOkClick, SoundType.Select2);
			CancelButton.SetClickAction(OnCancelClick, SoundType.Select2);
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
		}

		public static DialoguePanelGui Find()
		{
			return new DialoguePanelGui(RenderHelper.Find("DialoguePanelGui"));
		}

		public bool Visible
		{
			get { return VisibleValue.ValueBool; }
		}

		public void Show(string text, Action onOk, Action onCancel)
		{
			Text.SetText(text);
			OkAction = onOk;
			CancelAction = onCancel;
			SetVisible(true);
			OkButton.ShowAnimation();
			CancelButton.ShowAnimation();
		}

		public void RefreshLocalization(ILocalizer localizer)
		{
			// Only the OK caption is localized here.
			OkButton.SetText(localizer.GetLocalizedText(LocalizedTextType.NotificationCommon01));
		}

		public override void OnUpdate(float elapse)
		{
			base.OnUpdate(elapse);
			OkButton.OnUpdate(elapse);
			CancelButton.OnUpdate(elapse);
		}

		private void OnOkClick()
		{
			SetVisible(false);
			// Called without a null check, so Show needs a non-null onOk.
			OkAction();
		}

		private void OnCancelClick()
		{
			SetVisible(false);
			// Cancel is optional; null only hides the panel.
			if (CancelAction != null)
				CancelAction();
		}
	}
}
