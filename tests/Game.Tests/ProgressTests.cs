/*
 * Checks ProfileManager's rules for unlocking, stars, money, achievements and the mobile purchase
 * without the GUI. NewProfile first builds a GameRun for the chosen platform. It then builds the
 * manager as StartProfileManager does, with a seeded Random, and creates a profile.
 * CompleteSublevel calls stand in for play, and the state queries read back the result.
 */
using DataBaseLib;
using GameLogic;
using Xunit;

namespace Game.Tests
{
	// The progress rules of ProfileManager, built as StartMono builds it, with a new profile.
	public class ProgressTests
	{
		private static ProfileManager NewProfile(bool mobile)
		{
			new GameRun(mobile);
			var profileManager = StartProfileManager();
			profileManager.Create("Ann");
			return profileManager;
		}

		internal static ProfileManager StartProfileManager()
		{
			var logMessager = new LogMessager();
			var config = new ApplicationConfig();
			var settings = new SettingsManager(config.DefaultLanguageId, config);
			var dataBase = new DataBase(new UnityResourceLoader(string.Empty, logMessager), settings.LanguageId.Value);
			// Seed 1 gives the Random the same sequence on every run.
			return new ProfileManager(logMessager, settings, dataBase, new System.Random(1));
		}

		internal static LevelNumber At(int level, int sublevel) => new LevelNumber(new Index1<LevelSet>(level), new Index1<SublevelSet>(sublevel));

		private static SublevelStateType State(ProfileManager p, int level, int sublevel) => p.GetSublevelStateTypeLogic(At(level, sublevel));

		private static void CompleteMain(ProfileManager p, int level, int star)
		{
			// The main sublevels run from 1 up to MainSublevelIndex, inclusive.
			for (var sublevel = 1; sublevel <= GameplayHelper.MainSublevelIndex.Value; sublevel++)
				p.CompleteSublevel(At(level, sublevel), star);
		}

		[Fact]
		public void SublevelsAndLevelsOpenInTurnStarsKeepTheirBestMoneyComesOnceAchievementsAreWon()
		{
			var p = NewProfile(mobile: false);
			Assert.Equal(SublevelStateType.Unlocked, State(p, 1, 1));
			Assert.Equal(SublevelStateType.Locked, State(p, 1, 2));

			p.CompleteSublevel(At(1, 1), 1);
			var money = p.GetCurrentProfileMoney();
			// The first completion pays the level money; later completions of 1-1 at 3 and then 2
			// stars keep the best, 3, and pay nothing more.
			Assert.Equal(DataBaseHelper.GetLevelMoney(p.DataBase, At(1, 1)), money);
			Assert.Equal(SublevelStateType.Unlocked, State(p, 1, 2));
			Assert.Equal(SublevelStateType.Locked, State(p, 1, 3));
			p.CompleteSublevel(At(1, 1), 3);
			p.CompleteSublevel(At(1, 1), 2);
			Assert.Equal(3, p.GetSublevelStarLogic(At(1, 1)));
			Assert.Equal(money, p.GetCurrentProfileMoney());

			// the main sublevels open the next level; the bonus one wants two stars on each, the puzzle two on the bonus
			p.CompleteSublevel(At(1, 2), 3);
			p.CompleteSublevel(At(1, 3), 3);
			// 1-4 and 1-5 get two stars and 1-6 only one: that opens level 2, but the bonus 1-7
			// stays locked until 1-6 is raised to two.
			for (var sublevel = 4; sublevel <= 6; sublevel++)
				p.CompleteSublevel(At(1, sublevel), sublevel == 6 ? 1 : 2);
			Assert.Equal(LockStatus.None, p.GetLockStatusLogic(new Index1<LevelSet>(1)));
			Assert.Equal(SublevelStateType.Unlocked, State(p, 2, 1));
			Assert.Equal(SublevelStateType.Locked, State(p, 1, 7));
			p.CompleteSublevel(At(1, 6), 2);
			Assert.Equal(SublevelStateType.Unlocked, State(p, 1, 7));
			Assert.Equal(SublevelStateType.Locked, State(p, 1, 8));
			p.CompleteSublevel(At(1, 7), 2);
			Assert.Equal(SublevelStateType.Unlocked, State(p, 1, 8));

			// three stars on 1-3 win the first achievement, the second wants 1-6 as well
			Assert.True(p.AchievementExistLogic(new Index1<AchievementSet>(1)));
			Assert.False(p.AchievementExistLogic(new Index1<AchievementSet>(2)));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void OnMobileTheLevelsAfterTheSecondWaitForThePurchase(bool mobile)
		{
			var p = NewProfile(mobile);
			// Two stars on every main sublevel of levels 1 and 2 bring play up to the level that
			// is locked on mobile.
			CompleteMain(p, 1, 2);
			CompleteMain(p, 2, 2);
			Assert.Equal(mobile ? LockStatus.LockedByPurchase : LockStatus.None, p.GetLockStatusLogic(GameplayHelper.MobileLockedLevelIndex));
			Assert.Equal(mobile ? SublevelStateType.Locked : SublevelStateType.Unlocked, State(p, 3, 1));
			Assert.Equal(mobile, p.GetNeedPaywallButton());
			// On mobile, IosPurchase unlocks level 3 and removes the need for the paywall button.
			if (mobile)
			{
				p.IosPurchase();
				Assert.Equal(SublevelStateType.Unlocked, State(p, 3, 1));
				Assert.False(p.GetNeedPaywallButton());
			}
		}
	}
}
