using UnityEngine;

namespace GameLogic
{
	// one thing of the store: its picture, its name and a mark once the profile owns it
	public class StoreSlotGui : GameObjectGui
	{
		private readonly ImageGui Image;
		private readonly TextGui NameText;
		private readonly GameObjectGui Mark;

		public StoreSlotGui(GameObject gameObject)
			: base(gameObject)
		{
			Image = new ImageGui(GetChild("Image"));
			NameText = new TextGui(GetChild("NameText"));
			Mark = new GameObjectGui(GetChild("Mark"));
		}

		public void Set(string spriteName, string name, bool owned)
		{
			Image.SetSprite(Resources.Load<Sprite>(spriteName));
			NameText.SetText(name);
			Mark.SetActive(owned);
		}
	}
}
