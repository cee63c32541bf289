/*
 * Holds the saved progress of one level (its index, the questions already shown, and separate
 * logic and visual lock states) and converts it to and from a MiniJSON key/value dictionary.
 * Serialize and Deserialize share the key constants and both branch on PlatformHelper.IsMobile():
 * on mobile, indexes use Index1's own Convert and Serialize, with list entries as ints; elsewhere
 * they use MiniJsonHelper's ConvertType and SerializeType, with list entries as nested
 * dictionaries.
 */
using System.Collections.Generic;
using MiniJSON;
using Utils;

namespace GameLogic
{    
    public class LevelState : IDeserializable, ISerializable
    {
        /// <summary>
        /// Both methods use these keys, so changing one changes the key that is written and the key
        /// that is looked up.
        /// </summary>
        private const string LevelIndexParam = "levelIndex";
        private const string ShowedQuestionListParam = "showedQuestionList";
        private const string LockStatusLogicParam = "lockStatusLogic";
        private const string LockStatusVisualParam = "lockStatusVisual";

        public Index1<LevelSet> LevelIndex;
        public List<Index1<QuestionSet>> ShowedQuestionList;
        public LockStatus LockStatusLogic;
        public LockStatus LockStatusVisual;

        public LevelState()
            : base()
        {
            // Starts with an empty list, so a freshly built state can record shown questions
            // before any Deserialize call.
            ShowedQuestionList = new List<Index1<QuestionSet>>();
        }

        public LevelState(Index1<LevelSet> levelIndex, bool unlocked)
            : this()
        {
            LevelIndex = levelIndex;
            // Both lock states take the same value from the flag: true gives Unlock for each,
            // false gives Lock; they may diverge later.
            LockStatusLogic = unlocked ? LockStatus.Unlock : LockStatus.Lock;
            LockStatusVisual = unlocked ? LockStatus.Unlock : LockStatus.Lock;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            // This branch must match the one Serialize took when the data was written, because
            // Serialize writes the question list as ints on mobile but as dictionaries elsewhere.
            if (PlatformHelper.IsMobile())
            {
                MiniJsonHelper.Deserialize(dict, ref LevelIndex, LevelIndexParam, Index1<LevelSet>.Convert);
                MiniJsonHelper.Deserialize(
                    dict, ref ShowedQuestionList, ShowedQuestionListParam, MiniJsonHelper.ConvertList<Index1<QuestionSet>>(Index1<QuestionSet>.Convert));
                // The stored int comes back through a cast to LockStatus, mirroring the (int) cast
                // in Serialize.
                MiniJsonHelper.Deserialize(dict, ref LockStatusLogic, LockStatusLogicParam, MiniJsonHelper.ConvertEnum<LockStatus>(i => (LockStatus)i));
                MiniJsonHelper.Deserialize(dict, ref LockStatusVisual, LockStatusVisualParam, MiniJsonHelper.ConvertEnum<LockStatus>(i => (LockStatus)i));
            }
            else
            {
                MiniJsonHelper.Deserialize(dict, ref LevelIndex, LevelIndexParam, MiniJsonHelper.ConvertType<Index1<LevelSet>>);
                MiniJsonHelper.Deserialize(dict, ref ShowedQuestionList, ShowedQuestionListParam, MiniJsonHelper.ConvertList<Index1<QuestionSet>>(MiniJsonHelper.ConvertType<Index1<QuestionSet>>));
                MiniJsonHelper.Deserialize(dict, ref LockStatusLogic, LockStatusLogicParam, MiniJsonHelper.ConvertEnum<LockStatus>(i => (LockStatus)i));
                MiniJsonHelper.Deserialize(dict, ref LockStatusVisual, LockStatusVisualParam, MiniJsonHelper.ConvertEnum<LockStatus>(i => (LockStatus)i));
            }
        }

        public void Serialize(Dictionary<string, object> dict)
        {
            if (PlatformHelper.IsMobile())
            {
                MiniJsonHelper.Add(dict, LevelIndexParam, LevelIndex, Index1<LevelSet>.Serialize);
                MiniJsonHelper.Add(
                    dict, ShowedQuestionListParam, ShowedQuestionList, MiniJsonHelper.SerializeList<Index1<QuestionSet>, int>(Index1<QuestionSet>.Serialize));
                // Dictionary.Add throws if the key already exists, so the dictionary passed in
                // must not already hold these keys.
                dict.Add(LockStatusLogicParam, (int)LockStatusLogic);
                dict.Add(LockStatusVisualParam, (int)LockStatusVisual);
            }
            else
            {
                MiniJsonHelper.Add(
                    dict, LevelIndexParam, LevelIndex, MiniJsonHelper.SerializeType<Index1<LevelSet>>);
                MiniJsonHelper.Add(
                    dict,
                    ShowedQuestionListParam,
                    ShowedQuestionList,
                    MiniJsonHelper.SerializeList<Index1<QuestionSet>, Dictionary<string, object>>(
                        MiniJsonHelper.SerializeType<Index1<QuestionSet>>));
                dict.Add(LockStatusLogicParam, (int)LockStatusLogic);
                dict.Add(LockStatusVisualParam, (int)LockStatusVisual);
            }
        }
    }
}
