using UnityEngine;

namespace GameLogic
{
	// a store slot that is bought for money: its price and buy button
	public class StoreBuySlotGui : StoreSlotGui
	{
		public readonly ButtonGui BuyButton;
		private readonly TextGui PriceText;

		public StoreBuySlotGui(GameObject gameObject)
			: base(gameObject)
		{
			BuyButton = new ButtonGui(GetChild("BuyButton"));
			PriceText = new TextGui(GetChild("PriceText"));
		}

		public void Set(string spriteName, string name, bool owned, int price, bool canBuy)
		{
			Set(spriteName, name, owned);
			PriceText.SetText(owned ? string.Empty : price.ToString());
			BuyButton.SetActive(!owned);
			BuyButton.SetInteractable(canBuy);
		}
	}
}
