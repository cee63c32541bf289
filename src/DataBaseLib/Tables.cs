using System.Collections.Generic;
using System.Text.Json.Serialization;
using GameLogic;

namespace DataBaseLib
{
	// the rows of DataBase.json and of the texts files; field names are the JSON names

	public class LevelTable
	{
		public int Index;
		// added to the money of the main, bonus and puzzle sublevels of this level (each sums to 0 over the levels)
		public int MoneyMain;
		public int MoneyBonus;
		public int MoneyPuzzle;
		internal List<QuestionTable> QuestionTableList;

		public IEnumerable<QuestionTable> GetQuestionTableList()
		{
			return QuestionTableList;
		}
	}

	public class QuestionTable
	{
		public string Question;
		// the first answer is the right one
		public List<string> Answers;

		public string GetAnswer(int internalIndex)
		{
			return Answers[internalIndex];
		}
	}

	public class SublevelTable
	{
		public int Index;
		public int Money;
		// the money of one coin picked in a mosaic
		public int Coin;
	}

	public class BonusTable
	{
		public BonusType BonusType;
		public int PriceL2;
		public int PriceL3;
		public string SpriteL2;
		public string SpriteL3;
	}

	public class ItemTable
	{
		public int Index;
		public int Price;
		public string Sprite;
		[JsonIgnore] public string Name;
	}

	public class AchievementTable
	{
		public int Index;
		// the sublevels ("level_sublevel") to complete with three stars
		public List<string> LevelNumber;
		// 0: none
		public int RequiredAchievement;
		public string Sprite;
		[JsonIgnore] public string Name;
		internal AchievementTable RequiredAchievementTable;

		public AchievementTable GetRequiredAchievement()
		{
			return RequiredAchievementTable;
		}
	}

	public class SoundTable
	{
		public SoundType SoundType;
		public float Volume;
		public bool Loop;
		public bool OneInstance;
		// Resources paths of the clips; one is picked at random
		public List<string> Clips;
	}

	public class MusicTable
	{
		public MusicType MusicType;
		// Resources paths of the tracks, played one after another
		public List<string> Clips;
	}

	public class LocalizedTextTable
	{
		public string TranslateText;
	}
}
