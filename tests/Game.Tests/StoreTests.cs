using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	public class StoreTests
	{
		private const string Store = "StorePanelGui/";

		/// <summary>
		/// The money text must hold a plain integer, or the parse throws.
		/// </summary>
		private static int Money(GameRun game) => int.Parse(game.Text(Store + "MoneyText"));

		// The money won is shown and spent on a bonus upgrade and an item; the achievements won are marked new once.
		[Fact]
		public void MoneyBuysBonusUpgradesAndItemsAndAchievementsAreShown()
		{
			var game = new GameRun(cheats: true).CreateProfile("Ann");
			game.Click("MainPanelGui/StoreButton");
			Assert.Equal(0, Money(game));
			Assert.True(game.Active(Store + "StoreText"));
			// Engine.Click is used instead of game.Click so the refused click can be asserted:
			// with zero money the bonus purchase must not go through.
			Assert.False(Engine.Click(Store + "BonusSlot_1/BuyButton"));
			game.Click(Store + "BackButton");

			game.Gui("Cheats");
			game.Gui("Complete all levels");
			game.Click("MainPanelGui/StoreButton");
			Assert.False(game.Active(Store + "StoreText"));
			Assert.True(game.Active(Store + "AchievementSlot_1/Mark"));
			Assert.True(game.Active(Store + "AchievementSlot_1/NewIcon"));
			var money = Money(game);
			var bonusPrice = game.Text(Store + "BonusSlot_1/PriceText");
			game.Click(Store + "BonusSlot_1/BuyButton");
			Assert.Equal(money - int.Parse(bonusPrice), Money(game));
			// A bought bonus upgrade is offered again at a different price.
			Assert.NotEqual(bonusPrice, game.Text(Store + "BonusSlot_1/PriceText"));
			money = Money(game);
			var itemPrice = int.Parse(game.Text(Store + "ItemSlot_1/PriceText"));
			game.Click(Store + "ItemSlot_1/BuyButton");
			Assert.Equal(money - itemPrice, Money(game));
			Assert.True(game.Active(Store + "ItemSlot_1/Mark"));
			Assert.False(game.Active(Store + "ItemSlot_1/BuyButton"));

			game.Click(Store + "BackButton");
			game.Click("MainPanelGui/StoreButton");
			// Reopening the store must keep the money spent and show each achievement as new only
			// the first time.
			Assert.Equal(money - itemPrice, Money(game));
			Assert.False(game.Active(Store + "AchievementSlot_1/NewIcon"));
		}

		// On mobile the store offers the unlock-all purchase at its price; billing answers unpaid and restores
		// nothing, so it stays offered; once paid it is gone, until the cheat resets the purchase.
		[Fact]
		public void UnlockAllIsOfferedOnMobileAndGoneOnlyOncePaid()
		{
			var game = new GameRun(mobile: true, cheats: true).CreateProfile("Ann");
			game.Click("MainPanelGui/StoreButton");
			Assert.Equal("$0.99", game.Text(Store + "UnlockButton/Text"));
			game.Click(Store + "UnlockButton");
			game.Click(Store + "RestoreButton");
			Assert.True(game.Active(Store + "UnlockButton"));

			// Only the next purchase is paid, so the earlier unlock and restore clicks stay
			// unpaid.
			UnityPurchasing.TestOnlyPayNextPurchase = true;
			game.Click(Store + "UnlockButton");
			Assert.False(game.Active(Store + "UnlockButton"));
			Assert.False(game.Active(Store + "RestoreButton"));

			game.Click(Store + "BackButton");
			game.Gui("Cheats");
			game.Gui("Reset purchase");
			game.Click("MainPanelGui/StoreButton");
			Assert.True(game.Active(Store + "UnlockButton"));
		}
	}
}
