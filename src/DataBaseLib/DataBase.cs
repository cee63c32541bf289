/*
 * Loads the game's tables from one JSON file into dictionaries keyed by index or type, and links
 * each achievement to the one it requires. It then loads one language's texts. SwitchLanguage
 * replaces the text table and the questions and names held on level, item and achievement rows, so
 * it can be called again to change language. The Get methods index the dictionaries directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using GameLogic;

namespace DataBaseLib
{
	// the game's tables, read from DataBase.json, and the texts of the current language, read from Texts_<languageId>.json
	public class DataBase
	{
		private const string DataBaseFileName = "DataBase.json";
		private const string TextsFileFormat = "Texts_{0}.json";

		/// <summary>
		/// Rows are public fields, hence IncludeFields. Enums are read as names, so a row may name
		/// a bonus by any of its enum aliases.
		/// </summary>
		private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			Converters = { new JsonStringEnumConverter() },
		};

		private readonly IResourceLoader ResourceLoader;

		public readonly Dictionary<int, LevelTable> LevelTable;
		public readonly Dictionary<int, SublevelTable> SublevelTable;
		public readonly Dictionary<int, ItemTable> ItemTable;
		public readonly Dictionary<int, AchievementTable> AchievementTable;
		public readonly Dictionary<BonusType, BonusTable> BonusTable;
		public readonly Dictionary<SoundType, SoundTable> SoundTable;
		public readonly Dictionary<MusicType, MusicTable> MusicTable;
		public Dictionary<LocalizedTextType, LocalizedTextTable> LocalizedTextTable { get; private set; }
		public string LanguageId { get; private set; }

		public DataBase(IResourceLoader resourceLoader, string languageId)
		{
			ResourceLoader = resourceLoader;
			var file = Read<DataBaseFile>(DataBaseFileName);
			// ToDictionary throws on a repeated key, so each index or type may appear only once in
			// the file.
			LevelTable = file.Levels.ToDictionary(t => t.Index);
			SublevelTable = file.Sublevels.ToDictionary(t => t.Index);
			ItemTable = file.Items.ToDictionary(t => t.Index);
			AchievementTable = file.Achievements.ToDictionary(t => t.Index);
			BonusTable = file.Bonuses.ToDictionary(t => t.BonusType);
			SoundTable = file.Sounds.ToDictionary(t => t.SoundType);
			MusicTable = file.Music.ToDictionary(t => t.MusicType);
			// Links are made after every achievement is in the dictionary, so a row may require
			// one listed later. A value of 0 means none; an unknown index throws.
			foreach (var achievement in file.Achievements.Where(t => t.RequiredAchievement != 0))
			{
				achievement.RequiredAchievementTable = AchievementTable[achievement.RequiredAchievement];
			}
			SwitchLanguage(languageId);
		}

		// reads the texts, questions and names of one language
		public void SwitchLanguage(string languageId)
		{
			// The file is read before anything changes, so a missing or unreadable file leaves the
			// current language in place.
			var file = Read<TextsFile>(string.Format(TextsFileFormat, languageId));
			LanguageId = languageId;
			LocalizedTextTable = file.Texts.ToDictionary(p => p.Key, p => new LocalizedTextTable { TranslateText = p.Value });
			foreach (var level in LevelTable.Values)
			{
				// Every level, item and achievement needs an entry under its index as a string,
				// e.g. level 3 under "3". A missing key throws after the language id and texts
				// have already switched.
				level.QuestionTableList = file.Questions[level.Index.ToString()];
			}
			foreach (var item in ItemTable.Values)
			{
				item.Name = file.Items[item.Index.ToString()];
			}
			foreach (var achievement in AchievementTable.Values)
			{
				achievement.Name = file.Achievements[achievement.Index.ToString()];
			}
		}

		/// <summary>
		/// Throws if the current language file lacks this text type.
		/// </summary>
		public string GetLocalizedText(LocalizedTextType localizedTextType)
		{
			return LocalizedTextTable[localizedTextType].TranslateText;
		}

		public LevelTable GetLevel(int levelValue)
		{
			return LevelTable[levelValue];
		}

		public BonusTable GetBonus(BonusType bonusType)
		{
			return BonusTable[bonusType];
		}

		private T Read<T>(string file)
		{
			// The loader supplies the text by file name; it is parsed with JsonOptions.
			return JsonSerializer.Deserialize<T>(ResourceLoader.ReadAllText(file), JsonOptions);
		}

		/// <summary>
		/// The shape of DataBase.json: one list per table.
		/// </summary>
		private class DataBaseFile
		{
			public List<LevelTable> Levels;
			public List<SublevelTable> Sublevels;
			public List<BonusTable> Bonuses;
			public List<ItemTable> Items;
			public List<AchievementTable> Achievements;
			public List<SoundTable> Sounds;
			public List<MusicTable> Music;
		}

		// questions, item and achievement names are keyed by the level, item and achievement index
		private class TextsFile
		{
			public Dictionary<LocalizedTextType, string> Texts;
			public Dictionary<string, List<QuestionTable>> Questions;
			public Dictionary<string, string> Items;
			public Dictionary<string, string> Achievements;
		}
	}
}
