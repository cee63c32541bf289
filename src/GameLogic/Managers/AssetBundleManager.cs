using UnityEngine;

namespace GameLogic
{
	// the art that the game keeps in asset bundles, read here from Resources/<AssetType>/...
	public class AssetBundleManager
	{
		public enum AssetType
		{
			Logo,
			LocalizationFlag,
			PuzzleBackgrounds,
			PuzzleBackgroundsSmall,
		}

		public T Load<T>(AssetType type, string name) where T : Object
		{
			return Resources.Load<T>(string.Format("{0}/{1}", type, name));
		}

		public T Load<T>(AssetType type, string variant, string name) where T : Object
		{
			return Resources.Load<T>(string.Format("{0}/{1}/{2}", type, variant, name));
		}
	}
}
