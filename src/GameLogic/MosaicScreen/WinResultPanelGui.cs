/*
 * Wraps the scene object named WinResultPanelGui. Show activates the first starCount star objects
 * and toggles the reward marker. It also sets the money counter to moneyBefore and starts a
 * one-second eased count to moneyAfter. OnUpdate has to run every frame, both to advance the count
 * and to write the rounded value into the text.
 */
using System.Linq;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// Shown after a won mosaic: the stars and the profile's money counting up to the reward; OK goes to the level menu.
	public class WinResultPanelGui : WindowPanelGui
	{
		public interface IListener
		{
			void OnWinResultOkButtonClick();
		}

		private readonly ILocalizer Localizer;
		private readonly TextGui Caption;
		private readonly GameObjectGui[] Star;
		private readonly TextGui MoneyText;
		private readonly GameObjectGui MoneyReward;
		private readonly ButtonGui OkButton;
		private readonly MoveableFloat Money = new MoveableFloat(0);

		private WinResultPanelGui(ILocalizer localizer, GameObject gameObject)
			: base(gameObject)
		{
			Localizer = localizer;
			Caption = new TextGui(GetChild("Caption"));
			// Indexes 0 to 2 hold the children Star1 to Star3.
			Star = Enumerable.Range(1, 3).Select(star => new GameObjectGui(GetChild("Star" + star))).ToArray();
			MoneyText = new TextGui(GetChild("MoneyText"));
			MoneyReward = new GameObjectGui(GetChild("MoneyReward"));
			OkButton = new ButtonGui(GetChild("OkButton"));
			RefreshLocalization();
		}

		public static WinResultPanelGui Find(ILocalizer localizer)
		{
			return new WinResultPanelGui(localizer, RenderHelper.Find("WinResultPanelGui"));
		}

		public void SetListener(IListener listener)
		{
			OkButton.SetClickAction(listener.OnWinResultOkButtonClick);
		}

		public void RefreshLocalization()
		{
			Caption.SetText(Localizer.GetLocalizedText(LocalizedTextType.WinResultCaption));
		}

		public void Show(int starCount, int moneyBefore, int moneyAfter, bool existMoneyReward)
		{
			foreach (var index in Enumerable.Range(0, Star.Length))
			{
				// With starCount 2, stars 0 and 1 are shown and star 2 is hidden.
				Star[index].SetActive(index < starCount);
			}
			MoneyReward.SetActive(existMoneyReward);
			// The counter jumps to moneyBefore before it moves, so it never animates from an
			// earlier panel's value.
			Money.Set(moneyBefore);
			Money.MoveToWithConstTime(moneyAfter, 1.0f, Helper.Slow);
			SetVisible(true);
		}

		public override void OnUpdate(float elapse)
		{
			base.OnUpdate(elapse);
			Money.OnUpdate(elapse);
			// With moneyBefore 100 and moneyAfter 150, the text shows whole numbers rising from
			// 100 to 150 over one second.
			MoneyText.SetText(Mathf.RoundToInt(Money.Current).ToString());
		}
	}
}
