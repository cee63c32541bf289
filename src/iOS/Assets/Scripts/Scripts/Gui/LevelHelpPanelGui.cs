/*
 * A help panel that shows a given description text, with its visibility handled through a
 * MoveableBool at speed 3. Show sets the text and the visible target, and Hide clears the target.
 * OnUpdate must be called every frame: it advances the value, uses it as the panel's canvas-group
 * alpha, and keeps the object active only while NoZero holds.
 */
using UnityEngine;
using Utils;

namespace GameLogic
{
	public partial class LevelHelpPanelGui : GameObjectGui
	{
		readonly IListener Listener;
		readonly TextGui Description;
		readonly MoveableBool Visible = new MoveableBool (false);

		/// <summary>
		/// The panel starts inactive to match Visible starting false. It stays inactive until an
		/// OnUpdate that follows Show.
		/// </summary>
		LevelHelpPanelGui (GameObject gameObject)
			: base (gameObject)
		{
			Description = new TextGui (GetChild("Description"));

			Visible.SetSpeed (3);

			SetActive (false);
		}

		public void Show(string text)
		{
			Description.SetText (text);
			Visible.Set (true);
		}

		public void Hide()
		{
			Visible.Set (false);
		}

		public static LevelHelpPanelGui Find()
		{
			var gameObject = RenderHelper.Find ("LevelHelpPanelGui");
			return new LevelHelpPanelGui (gameObject);
		}

		public static LevelHelpPanelGui Create (GameObject canvas)
		{
			var gameObject = RenderHelper.CreateGameObject ("Gui/LevelHelpPanelGui");
			var gui = new LevelHelpPanelGui (gameObject);
			gui.SetParent (canvas);
			return gui;
		}

		/// <summary>
		/// The alpha is set before deactivation, so the object stays active for as long as its
		/// value is not zero.
		/// </summary>
		public void OnUpdate(float elapse)
		{
			Visible.OnUpdate (elapse);

			SetCanvasGroupAlpha (Visible.ValueFloat);
			SetActive (Visible.NoZero ());
		}

		public void SetListener(IListener listener)
		{
		}
	}
}
