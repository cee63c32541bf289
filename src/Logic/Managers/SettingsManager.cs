/*
 * Holds every player setting and each profile slot's record as SettingsValue objects. On mobile
 * they are stored in PlayerPrefs; elsewhere each one is a text file under the persistent data
 * path. The constructor first copies files from an older install directory when one is configured,
 * then builds the values for the chosen backend, then passes each its default through InitDefault.
 * Profile slots hold strings, and a fixed marker means a slot is empty. The static helpers set and
 * test that marker, and ResetAllProfile applies it to every slot.
 */
using System.IO;
using Utils;
using UnityEngine;

namespace GameLogic {
	public class SettingsManager {
		private const int BuildProfileVersion = 11;
		private const string SoundVolumeParam = "SoundVolume";
		private const string MusicVolumeParam = "MusicVolume";
		private const string CurrentProfileParam = "CurrentProfile";
		private const string ProfileVersionParam = "ProfileVersion";
		private const string ProfileParam = "ProfileRecord";
		private const string ProfileUndefValue = "undef";
		private const string ShowGridVariantParam = "ShowGridVariant";
		private const string UseCustomCursorParam = "UseCustomCursor";
		private const string DarkThemeParam = "DarkTheme";
		private const string GameplayTrackParam = "GameplayTrack";
		private const string PurchaseUnlockAllLevelsParam = "PurchaseUnlockAllLevels";
		private const string LanguageIdParam = "LanguageId";

		public readonly SettingsValue<float> SoundVolume;
		public readonly SettingsValue<float> MusicVolume;
		public readonly SettingsValue<int> ProfileVersion;
		public readonly SettingsValue<int> CurrentProfile;
		public readonly SettingsValue<int> ShowGridVariantIndex;
		public readonly SettingsValue<bool> UseCustomCursor;
		public readonly SettingsValue<bool> DarkTheme;
		public readonly SettingsValue<int> GameplayTrack;
		public readonly SettingsValue<bool> PurchaseUnlockAllLevels;
		public readonly SettingsValue<string> LanguageId;
		/// <summary>
		/// One string setting per ProfileSet slot, keyed or named ProfileRecord_ followed by the
		/// slot index as string.Format renders it.
		/// </summary>
		public readonly Array1<ProfileSet, SettingsValue<string>> Profile;
		public readonly ApplicationConfig ApplicationConfig;

		public SettingsManager(string defaultLanguageId, ApplicationConfig applicationConfig) {
			ApplicationConfig = applicationConfig;
			// Runs before any setting is created, so files copied from the old directory are
			// already in place when the file-backed values are built.
			CopyOldVersion();
			// Both branches build the same settings from the same key names; only the storage
			// differs, PlayerPrefs keys here and file paths below.
			if (PlatformHelper.IsMobile()) {
				SoundVolume = new FloatPlayerPrefsValue(SoundVolumeParam);
				MusicVolume = new FloatPlayerPrefsValue(MusicVolumeParam);
				ProfileVersion = new IntPlayerPrefsValue(ProfileVersionParam);
				CurrentProfile = new IntPlayerPrefsValue(CurrentProfileParam);
				ShowGridVariantIndex = new IntPlayerPrefsValue(ShowGridVariantParam);
				UseCustomCursor = new BoolPlayerPrefsValue(UseCustomCursorParam);
				DarkTheme = new BoolPlayerPrefsValue(DarkThemeParam);
				GameplayTrack = new IntPlayerPrefsValue(GameplayTrackParam);
				PurchaseUnlockAllLevels = new BoolPlayerPrefsValue(PurchaseUnlockAllLevelsParam);
				LanguageId = new StringPlayerPrefsValue(LanguageIdParam);
				Profile = new Array1<ProfileSet, SettingsValue<string>>(SetInfoHelper.ProfileSet);
				foreach (var index in Profile.TraverseIndex())
					Profile[index] = new StringPlayerPrefsValue(string.Format("{0}_{1}", ProfileParam, index));
			} else {
				SoundVolume = new FloatFileValue(PersistentDataPathFile(SoundVolumeParam));
				MusicVolume = new FloatFileValue(PersistentDataPathFile(MusicVolumeParam));
				ProfileVersion = new IntFileValue(PersistentDataPathFile(ProfileVersionParam));
				CurrentProfile = new IntFileValue(PersistentDataPathFile(CurrentProfileParam));
				ShowGridVariantIndex = new IntFileValue(PersistentDataPathFile(ShowGridVariantParam));
				UseCustomCursor = new BoolFileValue(PersistentDataPathFile(UseCustomCursorParam));
				DarkTheme = new BoolFileValue(PersistentDataPathFile(DarkThemeParam));
				GameplayTrack = new IntFileValue(PersistentDataPathFile(GameplayTrackParam));
				PurchaseUnlockAllLevels = new BoolFileValue(PersistentDataPathFile(PurchaseUnlockAllLevelsParam));
				LanguageId = new StringFileValue(PersistentDataPathFile(LanguageIdParam));
				Profile = new Array1<ProfileSet, SettingsValue<string>>(SetInfoHelper.ProfileSet);
				foreach (var index in Profile.TraverseIndex())
					Profile[index] = new StringFileValue(PersistentDataPathFile(string.Format("{0}_{1}", ProfileParam, index)));
			}
			// Defaults are given after the backend is chosen, so both branches share one set of
			// defaults; profile slots default to the undefined marker.
			SoundVolume.InitDefault(1.0f);
			MusicVolume.InitDefault(1.0f);
			CurrentProfile.InitDefault(0);
			ProfileVersion.InitDefault(ProfileHelper.ProfileVersion);
			ShowGridVariantIndex.InitDefault(0);
			UseCustomCursor.InitDefault(false);
			DarkTheme.InitDefault(false);
			GameplayTrack.InitDefault(0);
			PurchaseUnlockAllLevels.InitDefault(false);
			LanguageId.InitDefault(defaultLanguageId);
			foreach (var index in Profile.TraverseIndex()) {
				Profile[index].InitDefault(ProfileUndefValue);
			}
		}

		public Index1<ProfileSet> CurrentProfileIndex {
			// The stored integer is wrapped as it is, with no range check against the profile set.
			get { return new Index1<ProfileSet>(CurrentProfile.Value); } 
			set { CurrentProfile.Value = value.Value; }
		}

		public static void SetProfileUndefined(SettingsValue<string> profile) {
			profile.Value = ProfileUndefValue;
		}

		public static bool IsProfileUndefined(SettingsValue<string> profile) {
			return profile.Value == ProfileUndefValue;
		}

		public void ResetAllProfile() {
			foreach (var profile in Profile)
				SetProfileUndefined(profile);
			// CurrentProfile goes back to 0, the same value InitDefault gives it.
			CurrentProfile.Value = 0;
		}

		/// <summary>
		/// Example: "SoundVolume" maps to "{persistentDataPath}/SoundVolume.txt".
		/// </summary>
		private static string PersistentDataPathFile(string param) {
			return string.Format("{0}/{1}.txt", Application.persistentDataPath, param);
		}

		/// <summary>
		/// Migrates only when all three hold: OldVersionProfilePath is set, the CurrentProfile file
		/// is absent from the current directory, and the old directory exists. In that case every
		/// file of the old directory is copied in, and target files that already exist are left
		/// untouched.
		/// </summary>
		private void CopyOldVersion() {
			if (ApplicationConfig.OldVersionProfilePath == null)
				return;
			var newPath = Application.persistentDataPath;
			string path, dirName;
			FilePathHelper.SplitRight(Application.persistentDataPath, '/', out path, out dirName);
			// oldPath joins the path part that SplitRight takes from persistentDataPath with the
			// configured old directory name.
			var oldPath = string.Format("{0}/{1}", path, ApplicationConfig.OldVersionProfilePath);
			// The CurrentProfile file acts as the marker: once it exists in the new directory, no
			// copying happens on later starts.
			var firstFile = string.Format("{0}/{1}.txt", newPath, CurrentProfileParam);
			if (!File.Exists(firstFile) && Directory.Exists(oldPath)) {
				// Makes sure the target directory exists before File.Copy writes into it.
				Directory.CreateDirectory(newPath);
				foreach (var file in Directory.GetFiles(oldPath)) {
					if (!Directory.Exists(file)) {
						var newFile = newPath + "/" + FilePathHelper.GetFileName(file);
						if (!File.Exists(newFile))
							File.Copy(file, newFile);
					}
				}
			}
		}

	}
}
