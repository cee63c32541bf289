using System.Collections.Generic;
using UnityEngine;

namespace GameLogic
{
	public class SpriteReferenceMono : MonoBehaviour
	{
		public List<Sprite> SpriteList = new List<Sprite>();

		public Sprite GetSprite(string name)
		{
			var sprite = SpriteList.Find(s => s.name == name);
			return sprite != null ? sprite : Resources.Load<Sprite>("Sprites/" + name);
		}
	}
}
