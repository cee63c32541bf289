/*
 * Creates a game object that persists across scene loads at construction. It turns palette slot
 * indexes into crystal sprites by building a name and asking that object's SpriteReferenceMono for
 * it.
 */
using UnityEngine;
using Utils;

namespace GameLogic {

	public class ResourceReferenceManager {
		private readonly GameObject GameObject;
		private readonly SpriteReferenceMono SpriteReferenceMono;

		public ResourceReferenceManager() {
			GameObject = RenderHelper.CreateGameObject("MainSpriteReferenceGameObject");
			SpriteReferenceMono = GameObject.GetComponent<SpriteReferenceMono>();
			UnityEngine.Object.DontDestroyOnLoad(GameObject);
		}

		public Sprite GetCrystalSprite(Index1<PaletteSlot> index1) {
			// The sprite name is "color_crystal_" followed by whatever Helper.Digit2 makes of the
			// slot's raw value.
			return SpriteReferenceMono.GetSprite("color_crystal_" + Helper.Digit2(index1.Value));
		}
	}
}
