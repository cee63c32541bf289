/*
 * Loads a sprite by name from the Sprites folder under Resources.
 */
using UnityEngine;

namespace GameLogic
{
	public class SpriteReferenceMono : MonoBehaviour
	{
		public Sprite GetSprite(string name)
		{
			return Resources.Load<Sprite>("Sprites/" + name);
		}
	}
}
