/*
 * Keeps a fixed set of player profile slots, each a ProfileRecord bound to a settings value, and
 * answers or changes progress for whichever slot SettingsManager.CurrentProfileIndex selects.
 * Construction loads every defined slot, and Create, Remove and Reset change slots; most mutating
 * methods end by saving the current record. Progress is held twice. CompleteSublevel,
 * CheckUnlockLevel, CheckUnlockSublevel and CheckAchievement update the Logic fields at once,
 * while the Visual and Store copies change only when a Sync method copies them over. Unlocking
 * cascades from completed sublevels to levels and on to further sublevels. On mobile, without the
 * PurchaseUnlockAllLevels setting, the chain stops at MobileLockedLevelIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;
using Utils;

namespace GameLogic
{
    public class ProfileManager : IMosaicProfileManager
    {
        private readonly LogMessager LogMessager;
        /// <summary>
        /// Read once in the constructor and stamped into every profile this manager creates.
        /// </summary>
        private readonly string DeviceId;
        public readonly SettingsManager SettingsManager;
        public readonly DataBase DataBase;
        /// <summary>
        /// Shared source of randomness for GetRandomQuestion.
        /// </summary>
        public readonly System.Random Random;

        /// <summary>
        /// One record per ProfileSet slot, filled by Initialize; a slot whose setting is undefined
        /// keeps a null Profile until Create fills it.
        /// </summary>
        public readonly Array1<ProfileSet, ProfileRecord> ProfileRecord;
        /// <summary>
        /// Initialize sets Initialized, and the constructor calls Initialize, so an instance is
        /// already Initialized once constructed.
        /// </summary>
        public StateType State = StateType.WaitForInitialize;

        public ProfileManager(LogMessager logMessager, SettingsManager settingsManager, DataBase dataBase, System.Random random)
        {
            LogMessager = logMessager;
            SettingsManager = settingsManager;
            DataBase = dataBase;
            Random = random;
            ProfileRecord = new Array1<ProfileSet, GameLogic.ProfileRecord>(SetInfoHelper.ProfileSet);
            DeviceId = PlatformHelper.GetDeviceId();

            // Runs last because it reads SettingsManager and the ProfileRecord array assigned
            // above.
            Initialize();
        }
        
        /// <summary>
        /// Resolved through SettingsManager.CurrentProfileIndex on every access, so changing that
        /// index (as Create and Remove do) retargets every method below; on an undefined slot this
        /// returns null.
        /// </summary>
        public ProfileV1 CurrentProfile => ProfileRecord[SettingsManager.CurrentProfileIndex].Profile;
        public ProfileRecord CurrentProfileRecord => ProfileRecord[SettingsManager.CurrentProfileIndex];
        
        public void Initialize()
        {
            // Rebuilds each slot's record from its stored settings value; defined slots are
            // deserialized, undefined ones keep a null Profile.
            foreach (var index in ProfileRecord.TraverseIndex())
            {
                ProfileRecord.Set(index, new ProfileRecord(SettingsManager.Profile[index], null, index));

                if (ProfileRecord[index].IsUndef())
                {
                    // pass
                }
                else
                {
                    ProfileRecord[index].Load();
                }
            }

            State = StateType.Initialized;
        }

        /// <summary>
        /// Builds a starting profile with the first level current and the first sublevel of the
        /// first level unlocked with 0 stars. It has one LevelState per level, no money, every
        /// bonus at Level1, and nothing bought or earned. Any sublevel missing from
        /// SublevelStateList is read as Locked by the getters below.
        /// </summary>
        private static ProfileV1 CreateNewProfilePc(string playerName, string deviceId)
        {
            var r = new ProfileV1();

            r.PlayerName = playerName;
            r.DeviceId = deviceId;

            r.CurrentLevelIndex = SetInfoHelper.LevelSet.MinIndex;

            r.SublevelStateList = new List<SublevelState>
            {
                new(new LevelNumber(SetInfoHelper.LevelSet.MinIndex, SetInfoHelper.SublevelSet.MinIndex), 0, SublevelStateType.Unlocked),
            };

            r.LevelStateList = SetInfoHelper.LevelSet.Select(index => new LevelState(index, false)).ToList();

            r.Money = 0;

            r.EyeBonusLevelType = BonusLevelType.Level1;
            r.AreaBonusLevelType = BonusLevelType.Level1;
            r.FillBonusLevelType = BonusLevelType.Level1;
            r.BlastBonusLevelType = BonusLevelType.Level1;
            r.LifeBonusLevelType = BonusLevelType.Level1;

            r.UnlockedLevelLogic = SetInfoHelper.LevelSet.MinIndex;
            r.UnlockedLevelVisual = SetInfoHelper.LevelSet.MinIndex;

            r.ItemList = new List<Index1<ItemSet>>();
            r.AchievementListLogic = new List<Index1<AchievementSet>>();
            r.AchievementListVisual = new List<Index1<AchievementSet>>();
            r.AchievementListStore = new List<Index1<AchievementSet>>();

            r.StoreTextShowed = false;

            r.GameplayMode = GameplayMode.Unsellected;

            return r;
        }

        /// <summary>
        /// Same starting values as CreateNewProfilePc, written as an object initializer; Create
        /// picks between the two by platform.
        /// </summary>
        private static ProfileV1 CreateNewProfileMobile(string playerName, string deviceId)
        {
            return new ProfileV1
            {
                PlayerName = playerName,
                DeviceId = deviceId,

                CurrentLevelIndex = SetInfoHelper.LevelSet.MinIndex,

                SublevelStateList = GetNewProfileMobileSublevelStateList().ToList(),

                LevelStateList = SetInfoHelper.LevelSet.Select(index => new LevelState(index, false)).ToList(),

                Money = 0,

                EyeBonusLevelType = BonusLevelType.Level1,
                AreaBonusLevelType = BonusLevelType.Level1,
                FillBonusLevelType = BonusLevelType.Level1,
                BlastBonusLevelType = BonusLevelType.Level1,
                LifeBonusLevelType = BonusLevelType.Level1,

                UnlockedLevelLogic = SetInfoHelper.LevelSet.MinIndex,
                UnlockedLevelVisual = SetInfoHelper.LevelSet.MinIndex,

                ItemList = new List<Index1<ItemSet>>(),
                AchievementListLogic = new List<Index1<AchievementSet>>(),
                AchievementListVisual = new List<Index1<AchievementSet>>(),
                AchievementListStore = new List<Index1<AchievementSet>>(),

                StoreTextShowed = false,

                GameplayMode = GameplayMode.Unsellected,
            };
        }
        
        /// <summary>
        /// Yields the single unlocked starting sublevel for CreateNewProfileMobile.
        /// </summary>
        private static IEnumerable<SublevelState> GetNewProfileMobileSublevelStateList()
        {
            yield return new SublevelState(new LevelNumber(SetInfoHelper.LevelSet.MinIndex, SetInfoHelper.SublevelSet.MinIndex), 0, SublevelStateType.Unlocked);
        }

        /// <summary>
        /// Returns Empty when the name is only spaces, including the empty string, since All is
        /// true on an empty sequence; other whitespace such as tabs passes. The duplicate check is
        /// an exact, case-sensitive match against every defined slot, so "AB" and "ab" can coexist.
        /// </summary>
        public ProfilePanelGui.CreateProfileResult CheckPlayerName(string playerName)
        {
            if (playerName.All(c => c == ' '))
            {
                return ProfilePanelGui.CreateProfileResult.Empty;
            }
            if (ProfileRecord.Any(r => r.Profile != null && r.Profile.PlayerName == playerName))
            {
                return ProfilePanelGui.CreateProfileResult.ExistName;
            }

            return ProfilePanelGui.CreateProfileResult.Ok;
        }

        /// <summary>
        /// True while at least one slot is undefined; Create throws otherwise, so callers check
        /// this first.
        /// </summary>
        public bool EnableCreate()
        {
            return ProfileRecord.Any(r => r.IsUndef());
        }

        /// <summary>
        /// Fills the first undefined slot in index order, saves it and makes it current; throws
        /// when every slot is taken.
        /// </summary>
        public void Create(string playerName)
        {
            var record = ProfileRecord.FirstOrDefault(r => r.IsUndef());
            if (record != null)
            {
                if (PlatformHelper.IsMobile())
                {
                    record.Profile = CreateNewProfileMobile(playerName, DeviceId);
                }
                else
                {
                    record.Profile = CreateNewProfilePc(playerName, DeviceId);
                }
                record.Save();
                SettingsManager.CurrentProfileIndex = record.Index;
            }
            else
            {
                throw new Exception();
            }
        }
        /// <summary>
        /// Closes the gap left by the removed slot by shifting each later profile down one slot.
        /// Example with slots A, B, C and B removed: A is skipped, B takes C's profile and stored
        /// JSON (MoveFrom clears C), then C, the last slot, is cleared. The current index follows
        /// its profile, so if C was current it becomes B. If B itself was current, the first slot
        /// becomes current.
        /// </summary>
        public void Remove(Index1<ProfileSet> profileIndex)
        {
            foreach (var index in ProfileRecord.TraverseIndex())
            {
                if (CompareHelper.GreaterOrEqual(index, profileIndex))
                {
                    if (index.Equals(ProfileRecord.SetInfo.MaxIndex))
                    {
                        ProfileRecord[index].Remove();
                    }
                    else
                    {
                        ProfileRecord[index].MoveFrom(ProfileRecord[index.Plus(1)]);
                    }
                }
            }

            if (SettingsManager.CurrentProfileIndex == profileIndex)
            {
                SettingsManager.CurrentProfileIndex = SetInfoHelper.ProfileSet.MinIndex;
            }
            else if (CompareHelper.Greater(SettingsManager.CurrentProfileIndex, profileIndex))
            {
                SettingsManager.CurrentProfileIndex = SettingsManager.CurrentProfileIndex.Plus(-1);
            }
        }

        /// <summary>
        /// Replaces the current slot's profile with a fresh PC-style starting profile under a fixed
        /// player name and saves, keeping the slot but dropping all progress.
        /// </summary>
        public void Reset()
        {
            CurrentProfileRecord.Profile = CreateNewProfilePc("Vasya", DeviceId);
            CurrentProfileRecord.Save();
        }

        /// <summary>
        /// A sublevel without a stored state has 0 stars; CompleteSublevel updates the Logic value,
        /// and only SyncSublevel updates the Visual one.
        /// </summary>
        public int GetSublevelStarLogic(LevelNumber levelNumber)
        {
            var state = GetSublevelState(levelNumber);
            if (state == null)
            {
                return 0;
            }
            return state.StarLogic;
        }
        
        public int GetSublevelStarVisual(LevelNumber levelNumber)
        {
            var state = GetSublevelState(levelNumber);
            if (state == null)
            {
                return 0;
            }

            return state.StarVisual;
        }

        /// <summary>
        /// A missing state reads as Locked, so a sublevel becomes playable only once the starting
        /// profile or CheckUnlockSublevel gives it a state.
        /// </summary>
        public SublevelStateType GetSublevelStateTypeLogic(LevelNumber levelNumber)
        {
            var state = GetSublevelState(levelNumber);
            if (state != null)
            {
                return state.StateTypeLogic;
            }
            else
            {
                return SublevelStateType.Locked;
            }
        }
        
        public SublevelStateType GetSublevelStateTypeVisual(LevelNumber levelNumber)
        {
            var state = GetSublevelState(levelNumber);
            if (state != null)
            {
                return state.StateTypeVisual;
            }
            else
            {
                return SublevelStateType.Locked;
            }
        }

        /// <summary>
        /// Decides from Logic state only whether a sublevel's prerequisites are met, by the type
        /// GameplayHelper assigns to its sublevel index.
        /// </summary>
        private bool NeedUnlock(LevelNumber levelNumber)
        {
            var sublevelType = GameplayHelper.GetSublevelType(levelNumber.Sublevel);

            switch (sublevelType)
            {
                // Checks every sublevel up to and including MainSublevelIndex; a sublevel with no
                // state fails the check.
                case SublevelType.Bonus:
                    // все подуровни должны быть пройдены на 2 звезды
                    return SetInfoHelper.SublevelSet
                        .Where(i => i <= GameplayHelper.MainSublevelIndex)
                        .All(index =>
                        {
                            var nextLevelNumber = new LevelNumber(levelNumber.Level, index);
                            var nextState = GetSublevelState(nextLevelNumber);
                            if (nextState == null)
                            {
                                return false;
                            }
                            
                            return nextState.StateTypeLogic == SublevelStateType.Completed
                                   && nextState.StarLogic >= 2;
                        });
                // Depends only on the same level's bonus sublevel being Completed with at least 2
                // stars; a missing state fails.
                case SublevelType.Puzzle:
                    // этот уровен должен быть пройдени на 2 звезды
                    var bonusState = GetSublevelState(new LevelNumber(levelNumber.Level, GameplayHelper.BonusSublevelIndex));
                    if (bonusState == null)
                    {
                        return false;
                    }
                    return bonusState.StateTypeLogic == SublevelStateType.Completed && bonusState.StarLogic >= 2;
                // Main sublevels unlock in a chain: the first whenever its level is at or below
                // UnlockedLevelLogic, any later one once the sublevel before it is Completed. For
                // example, if sublevels 2 and 3 are Main, completing 2 lets 3 unlock on the next
                // scan.
                case SublevelType.Main:
                    // этот уровень сейчас открытый и первое подуровень
                    if (levelNumber.Sublevel == SetInfoHelper.SublevelSet.MinIndex && levelNumber.Level <= CurrentProfile.UnlockedLevelLogic)
                    {
                        return true;
                    }
                    
                    // предедущий подуровень пройдет
                    var previousLevelNumber = new LevelNumber(levelNumber.Level, levelNumber.Sublevel.Plus(-1));
                    var previousStateType = GetSublevelStateTypeLogic(previousLevelNumber);
                    return previousStateType == SublevelStateType.Completed;
                default:
                    throw new ImpossibleCaseException();
            }
        }

        /// <summary>
        /// Adds a Locked, 0-star state when none exists, so CheckUnlockSublevel can then flip it to
        /// Unlocked.
        /// </summary>
        private SublevelState GetOrCreateSublevelState(LevelNumber levelNumber)
        {
            var state = GetSublevelState(levelNumber);
            if (state == null)
            {
                state = new SublevelState(levelNumber, 0, SublevelStateType.Locked);
                CurrentProfile.SublevelStateList.Add(state);
            }

            return state;
        }

        /// <summary>
        /// Linear search of the current profile's list; returns null when the sublevel has no
        /// entry.
        /// </summary>
        private SublevelState GetSublevelState(LevelNumber levelNumber)
        {
            return CurrentProfile.SublevelStateList.FirstOrDefault(s => CompareHelper.IsEqual(s.LevelNumber, levelNumber));
        }

        private LevelState GetLevelState(Index1<LevelSet> levelIndex)
        {
            return CurrentProfile.LevelStateList.FirstOrDefault(s => CompareHelper.IsEqual(s.LevelIndex, levelIndex));
        }

        /// <summary>
        /// Materializes the not-yet-shown questions of unlocked levels and lets Helper.PeekRandom
        /// choose one using the shared Random.
        /// </summary>
        public QuestionNumber GetRandomQuestion()
        {
            var questionList = TraverseQuestion().ToList();
            return Helper.PeekRandom(questionList, Random);
        }

        /// <summary>
        /// Lazily yields each question of every level up to UnlockedLevelLogic whose index is not
        /// yet in that level's ShowedQuestionList; later levels contribute nothing.
        /// </summary>
        public IEnumerable<QuestionNumber> TraverseQuestion()
        {
            foreach (var levelIndex in SetInfoHelper.LevelSet)
            {
                if (levelIndex <= CurrentProfile.UnlockedLevelLogic)
                {
                    var levelState = GetLevelState(levelIndex);
                    foreach (var questionIndex in SetInfoHelper.QuestionSet)
                    {
                        if (levelState.ShowedQuestionList.Contains(questionIndex))
                        {
                            // pass
                        }
                        else
                        {
                            yield return new QuestionNumber(levelIndex, questionIndex);
                        }
                    }
                }
            }
        }

        public bool ItemBuyed(Index1<ItemSet> itemIndex)
        {
            return CurrentProfile.ItemList.Contains(itemIndex);
        }

        public bool AchievementExistLogic(Index1<AchievementSet> achievementIndex)
        {
            return CurrentProfile.AchievementListLogic.Contains(achievementIndex);
        }

        public bool AchievementExistStore(Index1<AchievementSet> achievementIndex)
        {
            return CurrentProfile.AchievementListStore.Contains(achievementIndex);
        }

        /// <summary>
        /// Exact inverse of ItemBuyed.
        /// </summary>
        public bool NeedBuyItem(Index1<ItemSet> itemIndex)
        {
            return !CurrentProfile.ItemList.Contains(itemIndex);
        }

        /// <summary>
        /// Owned items return false before the database lookup. Otherwise the item is affordable
        /// when Money is at least its price, so 50 money buys a 50-price item.
        /// </summary>
        public bool CanBuyItem(Index1<ItemSet> itemIndex)
        {
            if (!NeedBuyItem(itemIndex))
            {
                return false;
            }

            var item = DataBaseHelper.GetItem(DataBase, itemIndex);
            return CurrentProfile.Money >= item.Price;
        }

        public bool ExistItemToBuy()
        {
            // True if any item in ItemSet is both unowned and affordable.
            return SetInfoHelper.ItemSet.Any(CanBuyItem);
        }

        /// <summary>
        /// Same test over the bonus types offered in the store, through CanUpgradeBonus.
        /// </summary>
        public bool ExistBonusToUpgrade()
        {
            return SetInfoHelper.StoreBonusType.Any(CanUpgradeBonus);
        }

        /// <summary>
        /// Builds a fresh dictionary each call, using the same type-to-field pairing as
        /// GetBonusLevelType.
        /// </summary>
        public Dictionary<BonusType, BonusLevelType> GetBonusDictionary()
        {
            var r = new Dictionary<BonusType, BonusLevelType>();
            r.Add(BonusType.PointsBoost, CurrentProfile.EyeBonusLevelType);
            r.Add(BonusType.RevealRectangle, CurrentProfile.AreaBonusLevelType);
            r.Add(BonusType.OneClickFill, CurrentProfile.FillBonusLevelType);
            r.Add(BonusType.Bomb, CurrentProfile.BlastBonusLevelType);
            r.Add(BonusType.LifeRestoration, CurrentProfile.LifeBonusLevelType);

            return r;
        }

        /// <summary>
        /// Only mobile builds show the button, and only until the unlock-all purchase is recorded
        /// in settings.
        /// </summary>
        public bool GetNeedPaywallButton()
        {
            return PlatformHelper.IsMobile() 
                   && !SettingsManager.PurchaseUnlockAllLevels.Value;
        }

        /// <summary>
        /// Stored value written by CheckUnlockLevel; the Visual copy changes only through
        /// SyncLockStatus.
        /// </summary>
        public LockStatus GetLockStatusLogic(Index1<LevelSet> levelIndex)
        {
            return GetLevelState(levelIndex).LockStatusLogic;
        }

        public LockStatus GetLockStatusVisual(Index1<LevelSet> levelIndex)
        {
            return GetLevelState(levelIndex).LockStatusVisual;
        }

        /// <summary>
        /// Computes the status from sublevel state instead of the stored LockStatusLogic: None once
        /// the level's main sublevel is Completed, otherwise LockedByLevel. On mobile without the
        /// purchase, only MobileLockedLevelIndex itself is reported as LockedByPurchase once
        /// completed. Unlike CalcLockStatus, later levels and the last level get no special case.
        /// </summary>
        public LockStatus GetLockStatus2(Index1<LevelSet> levelIndex)
        {
            var lockStatus = GetSublevelStateTypeLogic(new LevelNumber(levelIndex, GameplayHelper.MainSublevelIndex)) == SublevelStateType.Completed
                ? LockStatus.None
                : LockStatus.LockedByLevel;

            if (PlatformHelper.IsMobile() 
                && lockStatus == LockStatus.None
                && levelIndex == GameplayHelper.MobileLockedLevelIndex
                && !SettingsManager.PurchaseUnlockAllLevels.Value)
            {
                return LockStatus.LockedByPurchase;
            }

            return lockStatus;
        }

        /// <summary>
        /// SetMainLevelCompleteShowed's flag suppresses this. Otherwise it is true only when, for
        /// every level, each sublevel in MainSublevelSet is Completed in Logic state.
        /// </summary>
        public bool NeedShowMainLevelsComplete()
        {
            if (CurrentProfile.MainLevelCompleteShowed)
            {
                return false;
            }
            return SetInfoHelper.LevelSet.All(levelIndex =>
                SetInfoHelper.MainSublevelSet.All(sublevelIndex =>
                {
                    var state = GetSublevelStateTypeLogic(new LevelNumber(levelIndex, sublevelIndex));
                    return state == SublevelStateType.Completed;
                }));
        }

        /// <summary>
        /// Bonus types map to differently named fields: PointsBoost to Eye, RevealRectangle to
        /// Area, OneClickFill to Fill, Bomb to Blast, LifeRestoration to Life.
        /// </summary>
        public BonusLevelType GetBonusLevelType(BonusType bonusType)
        {
            switch (bonusType)
            {
                case BonusType.PointsBoost:
                    return CurrentProfile.EyeBonusLevelType;
                case BonusType.RevealRectangle:
                    return CurrentProfile.AreaBonusLevelType;
                case BonusType.OneClickFill:
                    return CurrentProfile.FillBonusLevelType;
                case BonusType.Bomb:
                    return CurrentProfile.BlastBonusLevelType;
                case BonusType.LifeRestoration:
                    return CurrentProfile.LifeBonusLevelType;
                default:
                    throw new ImpossibleCaseException();
            }
        }

        /// <summary>
        /// Write side of the same mapping; it does not save, and UpgradeBonus saves after calling
        /// it.
        /// </summary>
        public void SetBonusLevelType(BonusType bonusType, BonusLevelType bonusLevelType)
        {
            switch (bonusType)
            {
                case BonusType.PointsBoost:
                    CurrentProfile.EyeBonusLevelType = bonusLevelType;
                    break;
                case BonusType.RevealRectangle:
                    CurrentProfile.AreaBonusLevelType = bonusLevelType;
                    break;
                case BonusType.OneClickFill:
                    CurrentProfile.FillBonusLevelType = bonusLevelType;
                    break;
                case BonusType.Bomb:
                    CurrentProfile.BlastBonusLevelType = bonusLevelType;
                    break;
                case BonusType.LifeRestoration:
                    CurrentProfile.LifeBonusLevelType = bonusLevelType;
                    break;
                default:
                    throw new ImpossibleCaseException();
            }
        }

        /// <summary>
        /// Perfect means Completed with exactly 3 stars in Logic state; a missing state is not
        /// perfect.
        /// </summary>
        private bool IsLevelCompletedPerfect(LevelNumber levelNumber)
        {
            var state = GetSublevelState(levelNumber);
            return state != null && state.StarLogic == 3 && state.StateTypeLogic == SublevelStateType.Completed;
        }

        /// <summary>
        /// Price of the next bonus level: PriceL2 from Level1, PriceL3 from Level2. Any other level
        /// throws, so CanUpgradeBonus checks NeedUpgradeBonus before calling this.
        /// </summary>
        public int GetBonusUpgradePrice(BonusType bonusType)
        {
            var lvl = GetBonusLevelType(bonusType);
            
            if (lvl == BonusLevelType.Level1)
            {
                var bonus = DataBase.GetBonus(bonusType);
                return bonus.PriceL2;
            }
            else if (lvl == BonusLevelType.Level2)
            {
                var bonus = DataBase.GetBonus(bonusType);
                return bonus.PriceL3;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Sprite of the next bonus level, chosen the same way as GetBonusUpgradePrice, including
        /// the throw past Level2.
        /// </summary>
        public string GetBonusUpgradeSprite(BonusType bonusType)
        {
            var lvl = GetBonusLevelType(bonusType);
            
            if (lvl == BonusLevelType.Level1)
            {
                var bonus = DataBase.GetBonus(bonusType);
                return bonus.SpriteL2;
            }
            else if (lvl == BonusLevelType.Level2)
            {
                var bonus = DataBase.GetBonus(bonusType);
                return bonus.SpriteL3;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Compares enum values, so any level below Level3 can still be upgraded.
        /// </summary>
        public bool NeedUpgradeBonus(BonusType bonusType)
        {
            var lvl = GetBonusLevelType(bonusType);
            return lvl < BonusLevelType.Level3;
        }

        public bool CanUpgradeBonus(BonusType bonusType)
        {
            if (!NeedUpgradeBonus(bonusType))
            {
                return false;
            }

            var price = GetBonusUpgradePrice(bonusType);
            return CurrentProfile.Money >= price;
        }

        /// <summary>
        /// Throws when the bonus is maxed or unaffordable, then pays and moves to the next enum
        /// value. Example: at Level1 with 100 money and a PriceL2 of 40, money becomes 60 and the
        /// level advances one step.
        /// </summary>
        public void UpgradeBonus(BonusType bonusType)
        {
            if (!CanUpgradeBonus(bonusType))
            {
                throw new Exception("CanUpgradeBonus(bonusType) == false");
            }

            var lvl = GetBonusLevelType(bonusType);
            var price = GetBonusUpgradePrice(bonusType);

            CurrentProfile.Money -= price;
            SetBonusLevelType(bonusType, lvl + 1);

            CurrentProfileRecord.Save();
        }

        /// <summary>
        /// Marks one question as shown. If no unshown question is left among unlocked levels, every
        /// level's list is cleared so the whole pool is offered again. The record is saved either
        /// way.
        /// </summary>
        public void SetQuestionShowed(QuestionNumber questionNumber)
        {
            var levelState = GetLevelState(questionNumber.LevelIndex);
            levelState.ShowedQuestionList.Add(questionNumber.QuestionIndex);

            // TraverseQuestion already sees the question added above, so this check must follow
            // the Add.
            if (TraverseQuestion().Any())
            {
                // все еще есть неотображенные вопросы
            }
            else
            {
                // все вопросы отображены. очищаем список.
                foreach (var levelIndex in SetInfoHelper.LevelSet)
                {
                    levelState = GetLevelState(levelIndex);
                    levelState.ShowedQuestionList.Clear();
                }
            }

            CurrentProfileRecord.Save();
        }

        public void SetStoreTextShowed()
        {
            CurrentProfile.StoreTextShowed = true;
            CurrentProfileRecord.Save();
        }

        public void SetMainLevelCompleteShowed()
        {
            CurrentProfile.MainLevelCompleteShowed = true;
            CurrentProfileRecord.Save();
        }

        public void SetGameplayMode(GameplayMode gameplayMode)
        {
            CurrentProfile.GameplayMode = gameplayMode;
            CurrentProfileRecord.Save();
        }

        /// <summary>
        /// Records a finished sublevel and throws if it has no state, that is, if it still reads as
        /// Locked. Stars only ever rise: finishing with 1 star after an earlier 3 keeps 3.
        /// </summary>
        public void CompleteSublevel(LevelNumber levelNumber, int star)
        {
            var state = GetSublevelState(levelNumber);
            if (state == null)
            {
                throw new Exception($"{levelNumber.Level} {levelNumber.Sublevel}");
            }
            
            if (state.StarLogic < star)
            {
                state.StarLogic = star;
            }

            // Checked while the state may not be Completed yet, so only the first completion of a
            // sublevel pays its database money.
            if (ExistMoneyReward(levelNumber))
            {
                var money = DataBaseHelper.GetLevelMoney(DataBase, levelNumber);
                CurrentProfile.Money += money;
            }
            
            state.StateTypeLogic = SublevelStateType.Completed;

            // Order matters: CheckUnlockLevel may raise UnlockedLevelLogic, and
            // CheckUnlockSublevel reads it to open the next level's first sublevel in the same
            // call. Achievements then see the new state, and a single save stores it all.
            CheckUnlockLevel();
            CheckUnlockSublevel();
            CheckAchievement();
            CurrentProfileRecord.Save();
        }
        
        /// <summary>
        /// Dereferences the state without a null check, so call it only for sublevels that have
        /// one; true until that state is Completed.
        /// </summary>
        public bool ExistMoneyReward(LevelNumber levelNumber)
        {
            var state = GetSublevelState(levelNumber);
            return state.StateTypeLogic != SublevelStateType.Completed;
        }

        public int GetCurrentProfileMoney()
        {
            return CurrentProfile.Money;
        }

        /// <summary>
        /// Recomputes LockStatusLogic for every level and the highest level it opens. Each level
        /// whose status is None opens the one after it, and the last such level wins. Example with
        /// levels 1 to 5, where levels 1 and 2 have their main sublevel Completed: the result is
        /// level 3. UnlockedLevelLogic is only ever raised here.
        /// </summary>
        private void CheckUnlockLevel()
        {
            // заподаняем невалидные значения. автоматически обновятся
            var unlockedLevelLogic = SetInfoHelper.LevelSet.MinIndex;

            foreach (var levelIndex in SetInfoHelper.LevelSet)
            {
                var nextLevelIndex = levelIndex.Plus(1);
                
                var lockStatus = CalcLockStatus(levelIndex);
                var state = GetLevelState(levelIndex);
                state.LockStatusLogic = lockStatus;
                if (lockStatus == LockStatus.None)
                {
                    // Keeps the opened index inside LevelSet.
                    if (nextLevelIndex <= SetInfoHelper.LevelSet.MaxIndex)
                    {
                        unlockedLevelLogic = nextLevelIndex;
                    }
                }
            }

            if (CurrentProfile.UnlockedLevelLogic < unlockedLevelLogic)
            {
                CurrentProfile.UnlockedLevelLogic = unlockedLevelLogic;
            }
        }

        /// <summary>
        /// Status of a level as the gate to the next one. It is LockedByLevel until the level's
        /// main sublevel is Completed, and always LockedByLevel for the last level. On mobile
        /// without the purchase, any completed level from MobileLockedLevelIndex on is
        /// LockedByPurchase, so UnlockedLevelLogic stops at that index.
        /// </summary>
        private LockStatus CalcLockStatus(Index1<LevelSet> levelIndex)
        {
            var state = GetSublevelStateTypeLogic(new LevelNumber(levelIndex, GameplayHelper.MainSublevelIndex));
            if (state == SublevelStateType.Completed)
            {
                if (levelIndex != SetInfoHelper.LevelSet.MaxIndex)
                {
                    if (PlatformHelper.IsMobile() 
                        && !SettingsManager.PurchaseUnlockAllLevels.Value
                        && levelIndex >= GameplayHelper.MobileLockedLevelIndex)
                    {
                        return LockStatus.LockedByPurchase;
                    }
                    return LockStatus.None;
                }
                else
                {
                    return LockStatus.LockedByLevel;
                }
            }
            else
            {
                return LockStatus.LockedByLevel;
            }
        }
        /// <summary>
        /// Scans every sublevel of every level and moves those whose prerequisites NeedUnlock
        /// accepts from Locked to Unlocked, creating states as needed. States already Unlocked or
        /// Completed are left as they are.
        /// </summary>
        private void CheckUnlockSublevel()
        {
            foreach (var levelIndex in SetInfoHelper.LevelSet)
            {
                foreach (var sublevelIndex in SetInfoHelper.SublevelSet)
                {
                    var levelNumber = new LevelNumber(levelIndex, sublevelIndex);

                    var needUnlock = NeedUnlock(levelNumber);
                    if (needUnlock)
                    {
                        var state = GetOrCreateSublevelState(levelNumber);
                        if (state.StateTypeLogic == SublevelStateType.Locked)
                        {
                            state.StateTypeLogic = SublevelStateType.Unlocked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completes every sublevel that has a state with 3 stars and syncs its visuals, in level
        /// then sublevel order. Each CompleteSublevel unlocks and creates states for what follows,
        /// so later sublevels in the same pass already have states when reached.
        /// </summary>
        public void CheatCompleteAll()
        {
            foreach (var levelIndex in SetInfoHelper.LevelSet)
            {
                foreach (var sublevelIndex in SetInfoHelper.SublevelSet)
                {
                    var levelNumber = new LevelNumber(levelIndex, sublevelIndex);
                    if (GetSublevelState(levelNumber) == null)
                    {
                        continue; // still locked: on mobile, the levels behind the unlock-all purchase
                    }
                    CompleteSublevel(levelNumber, 3);
                    SyncSublevel(levelNumber);
                }
            }
            
            // The visual unlock level catches up with the Logic one, as SyncUnlockedLevel does.
            CurrentProfile.UnlockedLevelVisual = CurrentProfile.UnlockedLevelLogic;

            CurrentProfileRecord.Save();
        }
        
        /// <summary>
        /// Grants each not-yet-earned achievement whose database level numbers are all completed
        /// perfectly; an empty list is granted at once, since All is true on empty. It only edits
        /// the profile, so the caller must save.
        /// </summary>
        public void CheckAchievement()
        {
            foreach (var index in SetInfoHelper.AchievementSet)
            {
                if (!CurrentProfile.AchievementListLogic.Contains(index))
                {
                    var achievement = DataBaseHelper.GetAchievement(DataBase, index);
                    var levelNumberList = DataBaseHelper.GetLevelNumberList(achievement);
                    if (levelNumberList.All(IsLevelCompletedPerfect))
                    {
                        CurrentProfile.AchievementListLogic.Add(index);
                    }
                }
            }
        }

        /// <summary>
        /// Copies Logic stars and state into the Visual fields and saves; a sublevel with no state
        /// is ignored and nothing is saved.
        /// </summary>
        public void SyncSublevel(LevelNumber levelNumber)
        {
            var state = GetSublevelState(levelNumber);
            if (state != null)
            {
                state.StarVisual = state.StarLogic;
                state.StateTypeVisual = state.StateTypeLogic;

                CurrentProfileRecord.Save();
            }
        }

        /// <summary>
        /// Adds to the visual list only an achievement already earned in Logic, never twice; it
        /// saves even when nothing changed.
        /// </summary>
        public void SyncAchievementVisual(Index1<AchievementSet> achievementIndex)
        {
            if (CurrentProfile.AchievementListLogic.Contains(achievementIndex))
            {
                if (!CurrentProfile.AchievementListVisual.Contains(achievementIndex))
                {
                    CurrentProfile.AchievementListVisual.Add(achievementIndex);
                }
            }
            CurrentProfileRecord.Save();
        }

        /// <summary>
        /// Same as SyncAchievementVisual, but for the store list.
        /// </summary>
        public void SyncAchievementStore(Index1<AchievementSet> achievementIndex)
        {
            if (CurrentProfile.AchievementListLogic.Contains(achievementIndex))
            {
                if (!CurrentProfile.AchievementListStore.Contains(achievementIndex))
                {
                    CurrentProfile.AchievementListStore.Add(achievementIndex);
                }
            }
            CurrentProfileRecord.Save();
        }

        /// <summary>
        /// Copies the stored LockStatusLogic of one level into LockStatusVisual.
        /// </summary>
        public void SyncLockStatus(Index1<LevelSet> levelIndex)
        {
            var state = GetLevelState(levelIndex);
            state.LockStatusVisual = state.LockStatusLogic;

            CurrentProfileRecord.Save();
        }

        public void SyncUnlockedLevel()
        {
            CurrentProfile.UnlockedLevelVisual = CurrentProfile.UnlockedLevelLogic;
            CurrentProfileRecord.Save();
        }

        /// <summary>
        /// Looks up the item before the checks. An owned or unaffordable item throws; otherwise the
        /// price is paid and the item is recorded once.
        /// </summary>
        public void BuyItem(Index1<ItemSet> itemIndex)
        {
            var item = DataBaseHelper.GetItem(DataBase, itemIndex);
            if (!NeedBuyItem(itemIndex))
            {
                throw new Exception("NeedBuyItem(achievementIndex) == false");
            }
            if (!CanBuyItem(itemIndex))
            {
                throw new Exception("CanBuyItem(achievementIndex) == false");
            }

            CurrentProfile.Money -= item.Price;
            CurrentProfile.ItemList.Add(itemIndex);
            
            CurrentProfileRecord.Save();
        }

        public void SetCurrentLevelIndex(Index1<LevelSet> levelIndex)
        {
            CurrentProfile.CurrentLevelIndex = levelIndex;
            CurrentProfileRecord.Save();
        }

        /// <summary>
        /// Records the unlock-all purchase in SettingsManager and throws on a second call. It then
        /// reruns level and sublevel unlocking so the current profile's levels held at
        /// MobileLockedLevelIndex open at once.
        /// </summary>
        public void IosPurchase()
        {
            if (SettingsManager.PurchaseUnlockAllLevels.Value)
            {
                throw new Exception("SettingsManager.PurchaseUnlockAllLevels.Value == true");
            }
            
            SettingsManager.PurchaseUnlockAllLevels.Value = true;
            CheckUnlockLevel();
            CheckUnlockSublevel();

            CurrentProfileRecord.Save();
        }

        public enum StateType
        {
            WaitForInitialize,
            Initialized,
            InitializationFailed,
            InitializedVersionAbsolete,
        }
    }
}
