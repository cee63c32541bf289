/*
 * A message panel that shows one localized text, fades in, and hides itself after its show timer
 * runs out. OnUpdate must be called every frame: it advances the fade and the timer, keeps the
 * object active only while the fade value is nonzero, and starts the fade-out when the timer
 * finishes. Calling Show again while the panel is open replaces the text and restarts the timer.
 */
using UnityEngine;
using DataBaseLib;
using Utils;

namespace GameLogic
{
public class MosaicMessagePanelGui
	: GameObjectGui
{
	public interface IListener
	{
		void OnLoseResultOkButtonClick();
	}

	readonly ILocalizer Localizer;
	readonly TextGui Text1;
	readonly MoveableBool VisibleValue = new MoveableBool(false);
	readonly SimpleAnimator ShowAnimator = new SimpleAnimator(2.0f);

	public MosaicMessagePanelGui(ILocalizer localizer, GameObject gameObject)
		: base(gameObject)
	{
		Localizer = localizer;
		Text1 = new TextGui(GetChild("Text1"));

		VisibleValue.SetSpeed(3);
		// The panel starts inactive until Show makes VisibleValue nonzero.
		SetActive(false);
	}

	public static MosaicMessagePanelGui Find(ILocalizer localizer)
	{
		return new MosaicMessagePanelGui(localizer, RenderHelper.Find("MosaicMessagePanelGui"));
	}

	public static MosaicMessagePanelGui Create(ILocalizer localizer, GameObject canvas)
	{
		var go = RenderHelper.CreateGameObject("Gui/MosaicMessagePanelGui");
		var result = new MosaicMessagePanelGui(localizer, go);
		result.SetParent(canvas);
		return result;
	}

	public void OnUpdate(float elapse)
	{
		VisibleValue.OnUpdate(elapse);
		ShowAnimator.OnUpdate(elapse);
		SetActive(VisibleValue.NoZero());
		SetCanvasGroupAlpha(VisibleValue.ValueFloat);

		if (ShowAnimator.Finished)
		{
			Hide();
		}
	}

	public void SetTheme(bool darkTheme)
	{
		if (darkTheme)
		{
			Text1.SetColor(RenderHelper.Color(0xff, 0xf8, 0x04, 0xff));
		}
		else
		{
			Text1.SetColor(RenderHelper.Color(0x00, 0x51, 0xce, 0xff));
		}
	}

	public void Show(LocalizedTextType localizedTextType)
	{
		Text1.SetText(Localizer.GetLocalizedText(localizedTextType));
		VisibleValue.Set(true);
		ShowAnimator.Start();
	}

	void Hide()
	{
		VisibleValue.Set(false);
	}
}

}
