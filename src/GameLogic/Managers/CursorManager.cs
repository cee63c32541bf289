/*
 * Keeps the mouse cursor in line with the saved custom-cursor setting: it applies the setting on
 * construction and again whenever the setting is changed through UseCustomCursor.
 */
using UnityEngine;

namespace GameLogic
{
	public class CursorManager
	{
		private const string CursorTexturePath = "Cursor/cursor";

		private readonly SettingsManager SettingsManager;
		private readonly Texture2D CursorTexture;

		public CursorManager(SettingsManager settingsManager)
		{
			SettingsManager = settingsManager;
			CursorTexture = Resources.Load<Texture2D>(CursorTexturePath);
			Apply();
		}

		public bool UseCustomCursor
		{
			get { return SettingsManager.UseCustomCursor.Value; }
			set
			{
				SettingsManager.UseCustomCursor.Value = value;
				Apply();
			}
		}

		private void Apply()
		{
			// A null texture restores the system cursor; the zero hotspot is the texture's
			// top-left corner.
			Cursor.SetCursor(UseCustomCursor ? CursorTexture : null, Vector2.zero, CursorMode.Auto);
		}
	}
}
