/*
 * Creates the area-target frame under the grid and keeps it hidden. Show moves it to a cell and
 * activates it, and Hide deactivates it.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	// The frame that marks where the selected Area bonus will open cells.
	public class TargetManager
	{
		private readonly GameObject GameObject;

		public TargetManager(MosaicSceneHierarchy mosaicSceneHierarchy)
		{
			GameObject = RenderHelper.CreateGameObject("Gameplay/AreaTargetPref");
			GameObject.transform.SetParent(mosaicSceneHierarchy.GridGameObject.transform);
			GameObject.SetActive(false);
		}

		public void Show(Index2<LevelGrid> cellCoord)
		{
			// The frame uses layer height 4.3, which is above the clue numbers at 4.2.
			GameObject.transform.localPosition = GridHelper.ToVector3Local(cellCoord, 4.3f);
			GameObject.SetActive(true);
		}

		public void Hide()
		{
			GameObject.SetActive(false);
		}
	}
}
