/*
 * Wraps a GameObject's Image, found once in the constructor, to set its sprite and tint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
	public class ImageGui : GameObjectGui
	{
		private readonly Image Image;

		public ImageGui(GameObject gameObject)
			: base(gameObject)
		{
			Image = gameObject.GetComponent<Image>();
		}

		public void SetSprite(Sprite sprite)
		{
			Image.sprite = sprite;
		}

		public void SetColor(Color color)
		{
			Image.color = color;
		}
	}
}
