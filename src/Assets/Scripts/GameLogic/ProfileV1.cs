/*
 * Holds a player's whole saved profile (identity, level progress, bonus settings, money, items,
 * achievements and display flags) and converts it to and from a MiniJSON dictionary. Deserialize
 * reads each key with a converter chosen for its type, and Serialize writes the same keys. Level
 * and sublevel states are nested objects, each written as its own dictionary. The index fields and
 * index lists branch on PlatformHelper.IsMobile() in both methods, so data is read back with the
 * converter for the platform whose branch wrote it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using Utils;

namespace GameLogic
{
    public class ProfileV1 : IDeserializable, ISerializable
    {
        private const string PlayerNameParam = "playerName";
        private const string DeviceIdParam = "deviceId";
        private const string CurrentLevelIndexParam = "currentLevelIndex";

        private const string SublevelStateListParam = "sublevelStateList";
        private const string LevelStateListParam = "levelStateList";

        private const string EyeBonusLevelTypeParam = "eyeBonusLevelType";
        private const string AreaBonusLevelTypeParam = "areaBonusLevelType";
        private const string FillBonusLevelTypeParam = "fillBonusLevelType";
        private const string BlastBonusLevelTypeParam = "blastBonusLevelType";
        /// <summary>
        /// Keys are matched exactly, so this one is looked up with its leading capital as written.
        /// </summary>
        private const string LifeBonusLevelTypeParam = "LifeBonusLevelType";

        private const string MoneyParam = "money";

        /// <summary>
        /// Logic and visual copies are kept under separate keys, like the two lock states in
        /// LevelState.
        /// </summary>
        private const string UnlockedLevelLogicParam = "unlockedLevelLogic";
        private const string UnlockedLevelVisualParam = "unlockedLevelVisual";

        private const string ItemListParam = "itemList";

        private const string AchievementListLogicParam = "achievementListLogic";
        private const string AchievementListVisualParam = "achievementListVisual";
        private const string AchievementListStoreParam = "achievementListStore";

        private const string StoreTextShowedParam = "storeTextShowed";
        private const string MainLevelCompleteShowedParam = "mainLevelCompleteShowed";
        private const string GameplayModeParam = "gameplayMode";

        public string PlayerName;
        public string DeviceId;
        public Index1<LevelSet> CurrentLevelIndex;

        /// <summary>
        /// The class has no constructor or initializers, so these lists stay null until Deserialize
        /// or calling code assigns them.
        /// </summary>
        public List<SublevelState> SublevelStateList;
        public List<LevelState> LevelStateList;

        public BonusLevelType EyeBonusLevelType;
        public BonusLevelType AreaBonusLevelType;
        public BonusLevelType FillBonusLevelType;
        public BonusLevelType BlastBonusLevelType;
        public BonusLevelType LifeBonusLevelType;

        public int Money;

        public Index1<LevelSet> UnlockedLevelLogic;
        public Index1<LevelSet> UnlockedLevelVisual;

        public List<Index1<ItemSet>> ItemList;

        public List<Index1<AchievementSet>> AchievementListLogic;
        public List<Index1<AchievementSet>> AchievementListVisual;
        public List<Index1<AchievementSet>> AchievementListStore;

        public bool StoreTextShowed;
        public bool MainLevelCompleteShowed;
        public GameplayMode GameplayMode;

        /// <summary>
        /// Every field is passed by ref together with its key and a converter, so the helper writes
        /// the converted value straight into the field.
        /// </summary>
        public void Deserialize(Dictionary<string, object> dict)
        {
            dict.Deserialize(ref PlayerName, PlayerNameParam, MiniJSON.MiniJsonHelper.ConvertString);
            dict.Deserialize(ref DeviceId, DeviceIdParam, MiniJSON.MiniJsonHelper.ConvertString);

            // CurrentLevelIndex uses Index1's own Convert on every platform, while the
            // unlocked-level indexes below switch to ConvertType off mobile; Serialize mirrors
            // this split.
            dict.Deserialize(ref CurrentLevelIndex, CurrentLevelIndexParam, Index1<LevelSet>.Convert);

            // Entries are rebuilt one by one through ConvertType, matching Serialize, which turns
            // each entry into a nested dictionary via SerializeType.
            dict.Deserialize(ref SublevelStateList, SublevelStateListParam, MiniJsonHelper.ConvertList(MiniJsonHelper.ConvertType<SublevelState>));
            dict.Deserialize(ref LevelStateList, LevelStateListParam, MiniJsonHelper.ConvertList(MiniJsonHelper.ConvertType<LevelState>));

            // Each enum is rebuilt by casting the stored int. A C# cast accepts any int, so a
            // number with no named member still yields a BonusLevelType value.
            dict.Deserialize(ref EyeBonusLevelType, EyeBonusLevelTypeParam, MiniJSON.MiniJsonHelper.ConvertEnum<BonusLevelType>(i => (BonusLevelType)i));
            dict.Deserialize(ref AreaBonusLevelType, AreaBonusLevelTypeParam, MiniJSON.MiniJsonHelper.ConvertEnum<BonusLevelType>(i => (BonusLevelType)i));
            dict.Deserialize(ref FillBonusLevelType, FillBonusLevelTypeParam, MiniJSON.MiniJsonHelper.ConvertEnum<BonusLevelType>(i => (BonusLevelType)i));
            dict.Deserialize(ref BlastBonusLevelType, BlastBonusLevelTypeParam, MiniJSON.MiniJsonHelper.ConvertEnum<BonusLevelType>(i => (BonusLevelType)i));
            dict.Deserialize(ref LifeBonusLevelType, LifeBonusLevelTypeParam, MiniJSON.MiniJsonHelper.ConvertEnum<BonusLevelType>(i => (BonusLevelType)i));

            dict.Deserialize(ref Money, MoneyParam, MiniJsonHelper.ConvertInt);

			// The branch taken here has to pair with the one in Serialize. On mobile, Serialize
			// writes each Index1 list entry as an int; elsewhere it writes each entry as a
			// dictionary.
			if(PlatformHelper.IsMobile())
			{
				dict.Deserialize(ref UnlockedLevelLogic, UnlockedLevelLogicParam, Index1<LevelSet>.Convert);
				dict.Deserialize(ref UnlockedLevelVisual, UnlockedLevelVisualParam, Index1<LevelSet>.Convert);

				dict.Deserialize(ref ItemList, ItemListParam, MiniJsonHelper.ConvertList(Index1<ItemSet>.Convert));

				dict.Deserialize(ref AchievementListLogic, AchievementListLogicParam, MiniJsonHelper.ConvertList(Index1<AchievementSet>.Convert));
				dict.Deserialize(ref AchievementListVisual, AchievementListVisualParam, MiniJsonHelper.ConvertList(Index1<AchievementSet>.Convert));
				dict.Deserialize(ref AchievementListStore, AchievementListStoreParam, MiniJsonHelper.ConvertList(Index1<AchievementSet>.Convert));
			}
			else
			{
				dict.Deserialize(ref UnlockedLevelLogic, UnlockedLevelLogicParam, MiniJsonHelper.ConvertType<Index1<LevelSet>>);
				dict.Deserialize(ref UnlockedLevelVisual, UnlockedLevelVisualParam, MiniJsonHelper.ConvertType<Index1<LevelSet>>);
			
				dict.Deserialize(ref ItemList, ItemListParam, MiniJsonHelper.ConvertList(MiniJsonHelper.ConvertType<Index1<ItemSet>>));

				dict.Deserialize(ref AchievementListLogic, AchievementListLogicParam, MiniJsonHelper.ConvertList(MiniJsonHelper.ConvertType<Index1<AchievementSet>>));
				dict.Deserialize(ref AchievementListVisual, AchievementListVisualParam, MiniJsonHelper.ConvertList(MiniJsonHelper.ConvertType<Index1<AchievementSet>>));
				dict.Deserialize(ref AchievementListStore, AchievementListStoreParam, MiniJsonHelper.ConvertList(MiniJsonHelper.ConvertType<Index1<AchievementSet>>));
			}

            // These flags record whether the store text and the main-level-complete screen have
            // already been shown.
            dict.Deserialize(ref StoreTextShowed, StoreTextShowedParam, MiniJsonHelper.ConvertBool);
            dict.Deserialize(ref MainLevelCompleteShowed, MainLevelCompleteShowedParam, MiniJsonHelper.ConvertBool);

	        // GameplayMode is restored by the same int-to-enum cast used for the bonus types.
	        dict.Deserialize(ref GameplayMode, GameplayModeParam, MiniJSON.MiniJsonHelper.ConvertEnum<GameplayMode>(i => (GameplayMode)i));
        }

        /// <summary>
        /// Writes every field under the keys Deserialize reads. Plain values go in through
        /// Dictionary.Add, which throws if a key is already present, so the target dictionary must
        /// start without these keys.
        /// </summary>
        public void Serialize(Dictionary<string, object> dict)
        {
            dict.Add(PlayerNameParam, PlayerName);
            dict.Add(DeviceIdParam, DeviceId);

            // Always uses Index1's own Serialize, whatever the platform, to match the
            // unconditional Convert in Deserialize.
            dict.Add(CurrentLevelIndexParam, CurrentLevelIndex, Index1<LevelSet>.Serialize);

			// SerializeList's second type argument is the per-entry output, so each SublevelState
			// and LevelState becomes a nested dictionary.
			dict.Add(SublevelStateListParam, SublevelStateList, MiniJsonHelper.SerializeList<SublevelState, Dictionary<string, object>>(MiniJsonHelper.SerializeType<SublevelState>));
			dict.Add(LevelStateListParam, LevelStateList, MiniJsonHelper.SerializeList<LevelState, Dictionary<string, object>>(MiniJsonHelper.SerializeType<LevelState>));

            // Enums are stored as their int values, which Deserialize casts back.
            dict.Add(EyeBonusLevelTypeParam, (int)EyeBonusLevelType);
            dict.Add(AreaBonusLevelTypeParam, (int)AreaBonusLevelType);
            dict.Add(FillBonusLevelTypeParam, (int)FillBonusLevelType);
            dict.Add(BlastBonusLevelTypeParam, (int)BlastBonusLevelType);
            dict.Add(LifeBonusLevelTypeParam, (int)LifeBonusLevelType);

            dict.Add(MoneyParam, Money);

			// On mobile, indexes go through Index1.Serialize and list entries are written as ints;
			// the other branch writes each index as a dictionary through SerializeType.
			if(PlatformHelper.IsMobile())
			{
				dict.Add(UnlockedLevelLogicParam, UnlockedLevelLogic, Index1<LevelSet>.Serialize);
				dict.Add(UnlockedLevelVisualParam, UnlockedLevelVisual, Index1<LevelSet>.Serialize);

				dict.Add(ItemListParam, ItemList, MiniJsonHelper.SerializeList<Index1<ItemSet>, int>(Index1<ItemSet>.Serialize));

				dict.Add(AchievementListLogicParam, AchievementListLogic, MiniJsonHelper.SerializeList<Index1<AchievementSet>, int>(Index1<AchievementSet>.Serialize));
				dict.Add(AchievementListVisualParam, AchievementListVisual, MiniJsonHelper.SerializeList<Index1<AchievementSet>, int>(Index1<AchievementSet>.Serialize));
				dict.Add(AchievementListStoreParam, AchievementListStore, MiniJsonHelper.SerializeList<Index1<AchievementSet>, int>(Index1<AchievementSet>.Serialize));
			}
			else
			{
				dict.Add(UnlockedLevelLogicParam, UnlockedLevelLogic, MiniJsonHelper.SerializeType<Index1<LevelSet>>);
				dict.Add(UnlockedLevelVisualParam, UnlockedLevelVisual, MiniJsonHelper.SerializeType<Index1<LevelSet>>);

				// Each item index is written as a nested dictionary here rather than the int used
				// in the mobile branch.
				dict.Add(ItemListParam, ItemList, MiniJsonHelper.SerializeList<Index1<ItemSet>, Dictionary<string, object>>(MiniJsonHelper.SerializeType<Index1<ItemSet>>));

				dict.Add(AchievementListLogicParam, AchievementListLogic, MiniJsonHelper.SerializeList<Index1<AchievementSet>, Dictionary<string, object>>(MiniJsonHelper.SerializeType<Index1<AchievementSet>>));
				dict.Add(AchievementListVisualParam, AchievementListVisual, MiniJsonHelper.SerializeList<Index1<AchievementSet>, Dictionary<string, object>>(MiniJsonHelper.SerializeType<Index1<AchievementSet>>));
				dict.Add(AchievementListStoreParam, AchievementListStore, MiniJsonHelper.SerializeList<Index1<AchievementSet>, Dictionary<string, object>>(MiniJsonHelper.SerializeType<Index1<AchievementSet>>));
			}

            dict.Add(StoreTextShowedParam, StoreTextShowed);
            dict.Add(MainLevelCompleteShowedParam, MainLevelCompleteShowed);

            // GameplayMode is written as an int, matching the cast back in Deserialize.
            dict.Add(GameplayModeParam, (int)GameplayMode);
        }
    }
}
