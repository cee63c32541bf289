/*
 * Stores one sublevel's progress as a logic star count and state, plus a separate visual copy of
 * each. It converts to and from a string-keyed dictionary through MiniJSON helpers, and Serialize
 * and Deserialize share the key constants below.
 */
using System.Collections.Generic;
using MiniJSON;

namespace GameLogic
{
    /// <summary>
    /// описывает состояние сублевелов
    /// </summary>
    public class SublevelState : MiniJSON.IDeserializable, MiniJSON.ISerializable
    {
        private const string LevelNumberParam = "levelNumber";
        private const string StarLogicParam = "starLogic";
        private const string StarVisualParam = "starVisual";
        private const string StateTypeLogicParam = "stateTypeLogic";
        /// <summary>
        /// Saved data is read and written under this exact string, so changing it would stop
        /// existing saves from restoring StateTypeVisual.
        /// </summary>
        private const string StateTypeVisualParam = "stateTypeLogicVisual";

        public LevelNumber LevelNumber;
        public int StarLogic;
        public int StarVisual;
        public SublevelStateType StateTypeLogic;
        public SublevelStateType StateTypeVisual;

        /// <summary>
        /// Leaves every field at its default until Deserialize fills it.
        /// </summary>
        public SublevelState()
        {
        }

        /// <summary>
        /// The visual values start equal to the logic ones: starLogic 3 gives StarLogic 3 and
        /// StarVisual 3. Because the fields are public, the two can differ later.
        /// </summary>
        public SublevelState(LevelNumber levelNumber, int starLogic, SublevelStateType stateTypeLogic)
        {
            this.LevelNumber = levelNumber;
            this.StarLogic = starLogic;
            this.StarVisual = starLogic;
            this.StateTypeLogic = stateTypeLogic;
            this.StateTypeVisual = stateTypeLogic;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            dict.Deserialize(ref this.LevelNumber, LevelNumberParam, MiniJSON.MiniJsonHelper.ConvertType<LevelNumber>);
            dict.Deserialize(ref this.StarLogic, StarLogicParam, MiniJSON.MiniJsonHelper.ConvertInt);
            dict.Deserialize(ref this.StarVisual, StarVisualParam, MiniJSON.MiniJsonHelper.ConvertInt);
            // Enums are read back by casting the stored number, mirroring the int cast in
            // Serialize, so SublevelStateType's numeric values must stay stable for saved data to
            // keep its meaning.
            dict.Deserialize(ref this.StateTypeLogic, StateTypeLogicParam, MiniJSON.MiniJsonHelper.ConvertEnum<SublevelStateType>(i => (SublevelStateType)i));
            dict.Deserialize(ref this.StateTypeVisual, StateTypeVisualParam, MiniJSON.MiniJsonHelper.ConvertEnum<SublevelStateType>(i => (SublevelStateType)i));
        }

        public void Serialize(Dictionary<string, object> dict)
        {
            dict.Add(LevelNumberParam, this.LevelNumber, MiniJSON.MiniJsonHelper.SerializeType);
            dict.Add(StarLogicParam, this.StarLogic);
            dict.Add(StarVisualParam, this.StarVisual);
            // Writes the enum as its integer value, not its name.
            dict.Add(StateTypeLogicParam, (int)this.StateTypeLogic);
            dict.Add(StateTypeVisualParam, (int)this.StateTypeVisual);
        }
    }
}
