/*
 * Builds the screen that holds one level box per SublevelSet index and a caption line above them,
 * and passes per-frame updates and clicks on to those boxes. Find wraps an existing scene object
 * named LevelBoxContainerGui, while Create instantiates the prefab and parents it under the given
 * canvas. After construction, the owner must call SetListener to wire clicks and call OnUpdate
 * every frame. Show and Hide change the Visible target and the interactability of every box.
 * Visible's float value becomes the Container's canvas-group alpha.
 */
using System.Linq;
using DataBaseLib;
using UnityEngine;
using UnityEngine.Events;
using Utils;

namespace GameLogic
{
	public class LevelBoxContainerGui : GameObjectGui
	{

		readonly IListener Listener;
		readonly GameObjectGui Container;
		public readonly GameObjectGui CaptionLine;
		readonly TextGui CaptionText;
		readonly float CaptionLineHeight;

		public readonly Array1<SublevelSet, LevelBoxGui> LevelBoxGuiArray;
		readonly MoveableBool Visible = new MoveableBool (true);

		/// <summary>
		/// Caches CaptionLineHeight from the prefab's caption line so that SetCaption can change
		/// only the width and keep the height. The boxes are created in reverse index order, and
		/// each one places itself under Container.
		/// </summary>
		LevelBoxContainerGui (ILocalizer localizer, IStateMachineShowTooltipPanel stateMachine, AssetBundleManager assetBundleManager, GameObject gameObject)
			: base (gameObject)
		{
			Container = new GameObjectGui (GetChild("Container"));
			CaptionLine = new GameObjectGui (Container.GetChild ("CaptionLine"));
			CaptionText = new TextGui (CaptionLine.GetChild ("CaptionText"));
			CaptionLineHeight = CaptionLine.GetVirtualSize ().y;

			LevelBoxGuiArray = new Array1<SublevelSet, LevelBoxGui> (SetInfoHelper.SublevelSet);

			foreach (var s in LevelBoxGuiArray.TraverseIndex().Reverse())
			{
				LevelBoxGuiArray [s] = LevelBoxGui.Create (localizer, stateMachine, Container, s, assetBundleManager);
			}

			// Speed of the Visible value; OnUpdate advances it by elapse each frame.
			Visible.SetSpeed (2);
		}

		public static LevelBoxContainerGui Find(ILocalizer localizer, IStateMachineShowTooltipPanel stateMachine, AssetBundleManager assetBundleManager)
		{
			var gameObject = RenderHelper.Find ("LevelBoxContainerGui");
			return new LevelBoxContainerGui (localizer, stateMachine, assetBundleManager, gameObject);
		}

		public static LevelBoxContainerGui Create (ILocalizer localizer, IStateMachineShowTooltipPanel stateMachine, GameObject canvas, AssetBundleManager assetBundleManager)
		{
			var gameObject = RenderHelper.CreateGameObject ("Gui/LevelBoxContainerGui");
			var gui = new LevelBoxContainerGui (localizer, stateMachine, assetBundleManager, gameObject);
			gui.SetParent (canvas);
			return gui;
		}

		/// <summary>
		/// Visible must be advanced before its ValueFloat is read, so that the alpha applied to
		/// Container is the value for this frame. The alpha goes on Container and not on the root
		/// object.
		/// </summary>
		public void OnUpdate(float elapse)
		{
			Visible.OnUpdate (elapse);

			Container.SetCanvasGroupAlpha (Visible.ValueFloat);

			foreach (var gui in LevelBoxGuiArray) {
				gui.OnUpdate (elapse);
			}
		}

		/// <summary>
		/// Copies the index into a local inside the loop, so each box's closures report their own
		/// SublevelSet index. The second action is paired with the ButtonError sound and routes to
		/// OnLevelButtonClickInactive.
		/// </summary>
		public void SetListener(IListener listener)
		{
			foreach (var pair in LevelBoxGuiArray.TraverseWithIndex()) {
				var index = pair.Index;
				pair.Object.SetClickAction (() => listener.OnLevelButtonClick (index), () => listener.OnLevelButtonClickInactive (index), SoundType.ButtonClick, SoundType.ButtonError);
			}
		}
		public void Show()
		{
			foreach (var gui in LevelBoxGuiArray) {
				gui.SetInteractable (true);
			}
			Visible.Set (true);
		}
		public void Hide()
		{
			foreach (var gui in LevelBoxGuiArray) {
				gui.SetInteractable (false);
			}
			Visible.Set (false);
		}
		/// <summary>
		/// Sets only the Visible value, passing true as the second argument. The boxes keep
		/// whatever interactable state Show or Hide last gave them.
		/// </summary>
		public void ShowInstantly()
		{
			Visible.Set (true, true);
		}
		public void SetCaption(string text)
		{
			CaptionText.SetText (text);
			CaptionLine.SetVirtualSize (new Vector2(CaptionText.Width + 700, CaptionLineHeight));
		}

		public interface IListener
		{
			void OnLevelButtonClick (Index1<SublevelSet> index);
			void OnLevelButtonClickInactive (Index1<SublevelSet> index);
		}
	}  
}
