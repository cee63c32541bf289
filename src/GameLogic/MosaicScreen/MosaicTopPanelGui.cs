/*
 * Wraps the top panel's three star objects, Star1 to Star3, and fades each one in or out through
 * its own MoveableBool. SetStarCount only sets targets, and OnUpdate has to be called every frame
 * to advance the fades.
 */
using System.Linq;
using UnityEngine;
using Utils;

namespace GameLogic
{
	// The stars the game would give now; a lost star fades out.
	public class MosaicTopPanelGui : GameObjectGui
	{
		private readonly GameObjectGui[] Star;
		private readonly MoveableBool[] StarVisible;

		private MosaicTopPanelGui(GameObject gameObject)
			: base(gameObject)
		{
			// Indexes 0 to 2 hold the children Star1 to Star3.
			Star = Enumerable.Range(1, 3).Select(star => new GameObjectGui(GetChild("Star" + star))).ToArray();
			StarVisible = Star.Select(star => new MoveableBool(false)).ToArray();
		}

		public static MosaicTopPanelGui Find()
		{
			var gui = new MosaicTopPanelGui(RenderHelper.Find("MosaicTopPanelGui"));
			gui.SetVirtualPosition(new Vector2(0, 450));
			return gui;
		}

		public void SetStarCount(int starCount)
		{
			foreach (var index in Enumerable.Range(0, Star.Length))
			{
				// For a starCount of 2, stars 0 and 1 fade in and star 2 fades out.
				StarVisible[index].Set(index < starCount);
			}
		}

		public void OnUpdate(float elapse)
		{
			foreach (var index in Enumerable.Range(0, Star.Length))
			{
				StarVisible[index].OnUpdate(elapse);
				// A star stays active until its fade reaches zero, so a lost star can fade out
				// before it is hidden.
				Star[index].SetActive(StarVisible[index].NoZero());
				Star[index].SetCanvasGroupAlpha(StarVisible[index].ValueFloat);
			}
		}
	}
}
