/*
 * Gives integer indices a type parameter naming the set they belong to, so one set's index cannot
 * be used as another's without an explicit ToOtherIndex. Index1<T> compares, orders and hashes by
 * its number alone, and is written to JSON either as a bare int or as a dictionary entry under
 * "value". SetInfo1<T> describes a contiguous block of Count numbers from StartIndex, checks
 * ranges, turns an index into a 0-based offset and enumerates the block in increasing order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Utils;

// Index1 and SetInfo1 live in GameLogic: set classes and QuestionNumber use them without "using Utils".
namespace GameLogic
{
	/// <summary>Index of an element of the set T; its text is its number.</summary>
	public struct Index1<T> : IDeserializable, ISerializable, ICompare<Index1<T>>, IEquatable<Index1<T>>
	{
		private const string ValueParam = "value";

		public int Value { get; private set; }

		public Index1(int value)
		{
			Value = value;
		}

		public Index1<T> Plus(int delta)
		{
			return new Index1<T>(Value + delta);
		}

		public Index1<TOther> ToOtherIndex<TOther>()
		{
			return new Index1<TOther>(Value);
		}

		public CompareResult Compare(Index1<T> other)
		{
			return CompareHelper.CompareInt(Value, other.Value);
		}

		/// <summary>
		/// System.Convert.ToInt32 accepts the boxed long or double a JSON parser yields, rounding a
		/// double to the nearest even integer on a tie; a null argument gives index 0, and a value
		/// outside int range throws OverflowException.
		/// </summary>
		public static Index1<T> Convert(object json)
		{
			return new Index1<T>(System.Convert.ToInt32(json));
		}

		/// <summary>
		/// This is the bare-int form, which Convert reads back; the dictionary form below is read
		/// back by Deserialize.
		/// </summary>
		public static int Serialize(Index1<T> index)
		{
			return index.Value;
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			Value = System.Convert.ToInt32(dict[ValueParam]);
		}

		public void Serialize(Dictionary<string, object> dict)
		{
			dict.Add(ValueParam, Value);
		}

		public bool Equals(Index1<T> other) { return Value == other.Value; }
		public override bool Equals(object obj) { return obj is Index1<T> other && Equals(other); }
		public override int GetHashCode() { return Value; }
		public override string ToString() { return Value.ToString(); }

		public static bool operator ==(Index1<T> a, Index1<T> b) { return a.Value == b.Value; }
		public static bool operator !=(Index1<T> a, Index1<T> b) { return a.Value != b.Value; }
		public static bool operator <(Index1<T> a, Index1<T> b) { return a.Value < b.Value; }
		public static bool operator >(Index1<T> a, Index1<T> b) { return a.Value > b.Value; }
		public static bool operator <=(Index1<T> a, Index1<T> b) { return a.Value <= b.Value; }
		public static bool operator >=(Index1<T> a, Index1<T> b) { return a.Value >= b.Value; }
	}

	/// <summary>A run of Count indices starting at StartIndex; subclassed by each set (ProfileSet : SetInfo1&lt;ProfileSet&gt;).</summary>
	public class SetInfo1<T> : IEnumerable<Index1<T>>
	{
		public readonly int Count;
		private readonly int StartIndex;

		public SetInfo1(int count, int startIndex)
		{
			Count = count;
			StartIndex = startIndex;
		}

		public Index1<T> MinIndex { get { return new Index1<T>(StartIndex); } }

		public Index1<T> MaxIndex { get { return new Index1<T>(StartIndex + Count - 1); } }

		public bool InRange(Index1<T> index)
		{
			return index.Value >= StartIndex && index.Value < StartIndex + Count;
		}

		/// <summary>
		/// There is no range check: with StartIndex 1, index 3 gives 2 and index 0 gives -1.
		/// </summary>
		public int GetInternalIndex(Index1<T> index)
		{
			return index.Value - StartIndex;
		}

		public IEnumerator<Index1<T>> GetEnumerator()
		{
			for (var i = 0; i < Count; i++)
			{
				yield return new Index1<T>(StartIndex + i);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
