using System.Collections.Generic;
using DataBaseLib;

namespace GameLogic
{
	/// <summary>
	/// Set descriptors shared by the whole game, built once when the class is first used. Arrays
	/// and loops take their index ranges from them.
	/// </summary>
	public static class SetInfoHelper
	{
		public static readonly LevelSet LevelSet = new LevelSet();
		/// <summary>
		/// Covers all sublevels, bonus and puzzle included. The main-only set below is given its 6
		/// by hand and must stay equal to GameplayHelper.MainSublevelIndex.
		/// </summary>
		public static readonly SublevelSet SublevelSet = new SublevelSet();
		// the main sublevels: those up to GameplayHelper.MainSublevelIndex
		public static readonly SublevelSet MainSublevelSet = new SublevelSet(6);
		public static readonly QuestionSet QuestionSet = new QuestionSet();
		public static readonly AnswerSet AnswerSet = new AnswerSet();
		public static readonly ItemSet ItemSet = new ItemSet();
		public static readonly AchievementSet AchievementSet = new AchievementSet();
		public static readonly ProfileSet ProfileSet = new ProfileSet();
		public static readonly HelpPageSet HelpPageSet = new HelpPageSet();
		public static readonly PaletteSlot PaletteSlot = new PaletteSlot();
		public static readonly LevelColorSlot LevelColorSlot = new LevelColorSlot();

		// the bonuses upgraded in the store (ProfileManager.GetBonusLevelType knows each of them)
		public static readonly IEnumerable<BonusType> StoreBonusType = new[]
		{
			BonusType.PointsBoost, BonusType.RevealRectangle, BonusType.OneClickFill, BonusType.Bomb, BonusType.LifeRestoration,
		};

		// the bonuses hidden in the cells of a mosaic and used by the player
		public static readonly IEnumerable<BonusType> OnlyBonusType = new[]
		{
			BonusType.Eye, BonusType.Area, BonusType.Fill, BonusType.Blast,
		};
	}
}
