/*
 * Extension methods that look up database tables by typed indices and total up money for levels.
 * Item, achievement and sublevel lookups scan a table's Values with First, so each lookup costs a
 * linear pass and throws if nothing matches. GetLevelNumberList walks an achievement's own level
 * strings and then those of its required achievement, recursively. GetLevelMoney combines a
 * sublevel's base money with a per-level amount chosen by sublevel kind. LogBalance uses
 * GetLevelMoney to check that all money earnable across every level and sublevel equals the total
 * spent on items and bonus upgrades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
	public static class DataBaseHelper
	{
		public static string GetAnswer(this QuestionTable questionTable, Index1<AnswerSet> answerIndex)
		{
			// The typed answer index is mapped through SetInfoHelper before it reaches the table's
			// own GetAnswer.
			return questionTable.GetAnswer(SetInfoHelper.AnswerSet.GetInternalIndex(answerIndex));
		}

		public static QuestionTable GetQuestion(this LevelTable levelTable, Index1<QuestionSet> questionIndex)
		{
			try
			{
				// ElementAt walks the question list to the mapped position. On any failure, the
				// catch logs the level, the list size, the requested index and its mapped index,
				// then rethrows with the original stack trace.
				return levelTable.GetQuestionTableList().ElementAt(SetInfoHelper.QuestionSet.GetInternalIndex(questionIndex));
			}
			catch (Exception)
			{
				Debug.Log(levelTable.Index);
				Debug.Log(levelTable.GetQuestionTableList().Count());
				Debug.Log(questionIndex);
				Debug.Log(SetInfoHelper.QuestionSet.GetInternalIndex(questionIndex));
				throw;
			}
		}

		public static LevelTable GetLevel(this DataBase dataBase, Index1<LevelSet> levelIndex)
		{
			return dataBase.GetLevel(levelIndex.Value);
		}

		public static Index1<ItemSet> GetItemIndex(this ItemTable itemTable)
		{
			return new Index1<ItemSet>(itemTable.Index);
		}

		public static Index1<AchievementSet> GetAchievementIndex(this AchievementTable achievementTable)
		{
			return new Index1<AchievementSet>(achievementTable.Index);
		}

		public static ItemTable GetItem(this DataBase dataBase, Index1<ItemSet> itemIndex)
		{
			// Matches by comparing each table's Index wrapped in Index1<ItemSet>. Enumerable.First
			// throws InvalidOperationException when no item matches.
			return dataBase.ItemTable.Values.First(itemTable => itemTable.GetItemIndex() == itemIndex);
		}

		public static AchievementTable GetAchievement(this DataBase dataBase, Index1<AchievementSet> achievementIndex)
		{
			return dataBase.AchievementTable.Values.First(achievementTable => achievementTable.GetAchievementIndex() == achievementIndex);
		}

		/// <summary>
		/// Results are produced lazily. The achievement's own entries come first; each is two
		/// integers joined by '_', level first, and int.Parse throws on anything else. Next come
		/// all entries of the required achievement, then of that achievement's requirement, and so
		/// on down the chain.
		/// </summary>
		public static IEnumerable<LevelNumber> GetLevelNumberList(this AchievementTable achievementTable)
		{
			foreach (var levelNumberString in achievementTable.LevelNumber)
			{
				var levelString = string.Empty;
				var sublevelString = string.Empty;
				FilePathHelper.SplitLeft(levelNumberString, '_', ref levelString, ref sublevelString);
				var levelNumber = new LevelNumber(new Index1<LevelSet>(int.Parse(levelString)), new Index1<SublevelSet>(int.Parse(sublevelString)));
				yield return levelNumber;
			}
			var requiredAchievementTable = achievementTable.GetRequiredAchievement();
			if (requiredAchievementTable != null)
			{
				foreach (var levelNumber in GetLevelNumberList(requiredAchievementTable))
				{
					yield return levelNumber;
				}
			}
		}

		public static SublevelTable GetSublevelTable(this DataBase dataBase, Index1<SublevelSet> sublevelIndex)
		{
			return dataBase.SublevelTable.Values.First(sublevelTable => sublevelTable.Index == sublevelIndex.Value);
		}

		public static int GetLevelMoney(this DataBase dataBase, LevelNumber levelNumber)
		{
			var levelTable = dataBase.GetLevel(levelNumber.Level);
			var sublevelTable = dataBase.GetSublevelTable(levelNumber.Sublevel);
			// Bonus and puzzle sublevels take their level's own adjustment. Any other sublevel
			// takes MoneyMain. For example, sublevel Money 10 plus MoneyMain 5 gives 15 for a
			// regular sublevel.
			if (levelNumber.Sublevel == GameplayHelper.BonusSublevelIndex)
			{
				return sublevelTable.Money + levelTable.MoneyBonus;
			}
			if (levelNumber.Sublevel == GameplayHelper.PuzzleSublevelIndex)
			{
				return sublevelTable.Money + levelTable.MoneyPuzzle;
			}
			return sublevelTable.Money + levelTable.MoneyMain;
		}

		public static void LogBalance(this DataBase dataBase)
		{
			// cost buy item
			var itemCost = SetInfoHelper.ItemSet.Sum(itemIndex => dataBase.GetItem(itemIndex).Price);

			// cost buy bonus
			var bonusCost =
				SetInfoHelper.StoreBonusType.Sum(bonusType => dataBase.GetBonus(bonusType).PriceL2 + dataBase.GetBonus(bonusType).PriceL3);

			// These three per-level adjustment columns must each sum to zero over all levels, or
			// the checks below throw.
			var mainLevelBalance = SetInfoHelper.LevelSet.Sum(levelIndex => dataBase.GetLevel(levelIndex).MoneyMain);
			var bonusLevelBalance = SetInfoHelper.LevelSet.Sum(levelIndex => dataBase.GetLevel(levelIndex).MoneyBonus);
			var puzzleLevelBalance = SetInfoHelper.LevelSet.Sum(levelIndex => dataBase.GetLevel(levelIndex).MoneyPuzzle);

			// Total earnable money: GetLevelMoney summed over every level and every sublevel pair.
			var totalLevelBalance = SetInfoHelper.LevelSet.Sum(levelIndex => SetInfoHelper.SublevelSet.Sum(sublevelIndex => dataBase.GetLevelMoney(new LevelNumber(levelIndex, sublevelIndex))));

			Debug.Log("Item cost: " + itemCost);
			Debug.Log("Bonus cost: " + bonusCost);

			Debug.Log("mainLevelBalance: " + mainLevelBalance);
			Debug.Log("bonusLevelBalance: " + bonusLevelBalance);
			Debug.Log("puzzleLevelBalance: " + puzzleLevelBalance);

			Debug.Log("Total cost: " + (itemCost + bonusCost));
			Debug.Log("Total LevelProfit: " + totalLevelBalance);

			// Each check throws a bare Exception after all figures are logged, so the logs show
			// which totals disagree.
			if (itemCost + bonusCost != totalLevelBalance)
			{
				throw new Exception();
			}
			if (mainLevelBalance != 0)
			{
				throw new Exception();
			}
			if (bonusLevelBalance != 0)
			{
				throw new Exception();
			}
			if (puzzleLevelBalance != 0)
			{
				throw new Exception();
			}
		}
	}
}
