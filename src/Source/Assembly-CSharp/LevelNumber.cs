/*
 * Identifies a level by a level index plus a sublevel index. It is stored in dictionaries under
 * the keys "level" and "sublevel" as plain integers. Ordering is by level first, then by sublevel.
 */
using MiniJSON;
using Utils;

namespace GameLogic
{
	public class LevelNumber : IDeserializable, ISerializable, ICompare<LevelNumber>
	{
		#region Serialize

		private const string LevelParam = "level";
		private const string SublevelParam = "sublevel";

		public void Deserialize(System.Collections.Generic.Dictionary<string, object> dict)
		{
			MiniJsonHelper.Deserialize(dict, ref Level, LevelParam, Index1<LevelSet>.Convert);
			MiniJsonHelper.Deserialize(dict, ref Sublevel, SublevelParam, Index1<SublevelSet>.Convert);
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the dictionary already holds either key.
		/// </summary>
		public void Serialize(System.Collections.Generic.Dictionary<string, object> dict)
		{
			dict.Add(LevelParam, Level.Value);
			dict.Add(SublevelParam, Sublevel.Value);
		}

		#endregion Serialize

		public Index1<LevelSet> Level;
		public Index1<SublevelSet> Sublevel;

		/// <summary>
		/// The parameterless constructor leaves both indices at their defaults; Deserialize fills
		/// them in afterwards.
		/// </summary>
		public LevelNumber()
		{
		}

		public LevelNumber(Index1<LevelSet> level, Index1<SublevelSet> sublevel)
		{
			this.Level = level;
			this.Sublevel = sublevel;
		}

		#region ICompare<LevelNumber>

		public CompareResult Compare(LevelNumber other)
		{
			// CompareLevel is passed before CompareSublevel, so levels are compared first and
			// sublevels break ties.
			return CompareHelper.CompareList(this, other, CompareLevel, CompareSublevel);
		}

		private static CompareResult CompareLevel(LevelNumber ln1, LevelNumber ln2)
		{
			return ln1.Level.Compare(ln2.Level);
		}

		private static CompareResult CompareSublevel(LevelNumber ln1, LevelNumber ln2)
		{
			return ln1.Sublevel.Compare(ln2.Sublevel);
		}

		#endregion ICompare<LevelNumber>
	}
}
