/*
 * Holds one reference to each of the game's services so that they can be handed around as a single
 * object. It also serves as the ILocalizer by passing each text lookup on to the DataBase.
 */
using DataBaseLib;

namespace GameLogic
{
	// the game's services, shared by every state
	public class StateMachineData : ILocalizer
	{
		/// <summary>
		/// The fields are readonly, so each reference is fixed at construction. The objects they
		/// point to can still change their own state.
		/// </summary>
		public readonly LogMessager LogMessager;
		public readonly ApplicationConfig ApplicationConfig;
		public readonly SettingsManager SettingsManager;
		public readonly DataBase DataBase;
		public readonly LevelDataBase LevelDataBase;
		public readonly PaletteData PaletteData;
		public readonly ProfileManager ProfileManager;
		public readonly PurchaseManager PurchaseManager;
		public readonly AssetBundleManager AssetBundleManager;
		public readonly ResourceReferenceManager ResourceReferenceManager;
		public readonly CursorManager CursorManager;
		public readonly CheatManager CheatManager;
		public readonly WebManager WebManager;
		public readonly SoundManager SoundManager;
		public readonly FocusManager FocusManager;

		/// <summary>
		/// Stores each argument in the field of the same name without checking it. Every service
		/// must therefore already exist when this object is built.
		/// </summary>
		public StateMachineData(
			LogMessager logMessager,
			ApplicationConfig applicationConfig,
			SettingsManager settingsManager,
			DataBase dataBase,
			LevelDataBase levelDataBase,
			PaletteData paletteData,
			ProfileManager profileManager,
			PurchaseManager purchaseManager,
			AssetBundleManager assetBundleManager,
			ResourceReferenceManager resourceReferenceManager,
			CursorManager cursorManager,
			CheatManager cheatManager,
			WebManager webManager,
			SoundManager soundManager,
			FocusManager focusManager)
		{
			LogMessager = logMessager;
			ApplicationConfig = applicationConfig;
			SettingsManager = settingsManager;
			DataBase = dataBase;
			LevelDataBase = levelDataBase;
			PaletteData = paletteData;
			ProfileManager = profileManager;
			PurchaseManager = purchaseManager;
			AssetBundleManager = assetBundleManager;
			ResourceReferenceManager = resourceReferenceManager;
			CursorManager = cursorManager;
			CheatManager = cheatManager;
			WebManager = webManager;
			SoundManager = soundManager;
			FocusManager = focusManager;
		}

		/// <summary>
		/// Adds no lookup of its own: the DataBase decides what text is returned for each type, and
		/// this method returns it unchanged.
		/// </summary>
		public string GetLocalizedText(LocalizedTextType type)
		{
			return DataBase.GetLocalizedText(type);
		}
	}
}
