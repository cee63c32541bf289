/*
 * A help page that pairs panel text objects with localized text types. SetPanelText only records a
 * pairing, so RefreshLocalization must follow before any text shows. Visibility fades at speed 4;
 * OnUpdate must run each frame to apply it as alpha and to deactivate the page once it reaches
 * zero.
 */
using System.Collections.Generic;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// one help page: up to four text panels that fade in when the page is current
	public class PageGui : GameObjectGui
	{
		private readonly ILocalizer Localizer;
		private readonly Dictionary<TextGui, LocalizedTextType> PanelText = new Dictionary<TextGui, LocalizedTextType>();
		private readonly MoveableBool Visible = new MoveableBool(false);

		public PageGui(ILocalizer localizer, GameObject gameObject)
			: base(gameObject)
		{
			Localizer = localizer;
			Visible.SetSpeed(4f);
		}

		public void SetPanelText(int panel, LocalizedTextType text)
		{
			var panelGui = new GameObjectGui(GetChild("Panel_" + panel));
			PanelText[new TextGui(panelGui.GetChild("Text"))] = text;
		}

		public void RefreshLocalization()
		{
			foreach (var pair in PanelText)
				pair.Key.SetText(Localizer.GetLocalizedText(pair.Value));
		}

		public void SetVisible(bool visible)
		{
			Visible.Set(visible);
		}

		public void OnUpdate(float elapse)
		{
			Visible.OnUpdate(elapse);
			SetCanvasGroupAlpha(Visible.ValueFloat);
			SetActive(Visible.NoZero());
		}
	}
}
