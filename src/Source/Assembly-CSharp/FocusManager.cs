/*
 * Tracks one focused scene button per frame: OnFrameStart clears it, SetFocused calls claim it,
 * and OnFrameEnd keeps the last claim, clicking it on a left-button press.
 */
using UnityEngine;

namespace GameLogic
{
	public class FocusManager
	{
		private SceneButtonGui PrevFocusedSceneButton;
		private SceneButtonGui FocusedSceneButton;

		public FocusManager()
		{
		}

		#region NewFrame

		public void OnFrameStart()
		{
			FocusedSceneButton = null;
		}

		public void OnFrameEnd()
		{
			PrevFocusedSceneButton = FocusedSceneButton;
			if (FocusedSceneButton != null)
			{
				if (Input.GetMouseButtonDown(0))
				{
					FocusedSceneButton.FireClick();
				}
			}
		}

		#endregion NewFrame

		public void SetFocused(SceneButtonGui sceneButton)
		{
			FocusedSceneButton = sceneButton;
		}

		public bool IsFocused(SceneButtonGui sceneButton)
		{
			// Reflects the previous frame, not this one.
			return sceneButton == PrevFocusedSceneButton;
		}
	}
}
