/*
 * Extends the typed-index scheme to two dimensions: Index2<T> is a (row, column) cell and
 * IndexDelta2<T> the offset between two cells. SetInfo2<TSelf> describes a rectangle of Count1
 * rows by Count2 columns from (StartIndex1, StartIndex2). It checks, wraps, samples, flattens and
 * enumerates cells row by row. SetInfo2<TSelf, T1, T2> adds a projector for each axis, tied to a
 * SetInfo1 built from that axis, so a cell's row or column can be read or replaced as a 1-D index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLogic;

namespace Utils
{
	/// <summary>Cell of the 2-D set T: Value1 is the row, Value2 the column.</summary>
	public struct Index2<T> : ICompare<Index2<T>>, IEquatable<Index2<T>>
	{
		public readonly int Value1;
		public readonly int Value2;

		public Index2(int value1, int value2)
		{
			Value1 = value1;
			Value2 = value2;
		}

		public int Row { get { return Value1; } }
		public int Column { get { return Value2; } }

		public Index2<T> Plus(IndexDelta2<T> delta)
		{
			return new Index2<T>(Value1 + delta.Value1, Value2 + delta.Value2);
		}

		public IndexDelta2<T> Minus(Index2<T> other)
		{
			return new IndexDelta2<T>(Value1 - other.Value1, Value2 - other.Value2);
		}

		public bool IsNear(Index2<T> other)
		{
			// This is true only for the four orthogonal neighbours, because the Manhattan distance
			// must be exactly 1: (2,3) and (3,3) are near, while (2,3) and (3,4), at distance 2,
			// are not, and neither is a cell with itself.
			return Math.Abs(Value1 - other.Value1) + Math.Abs(Value2 - other.Value2) == 1;
		}

		public Index2<TOther> ToOtherIndex<TOther>()
		{
			return new Index2<TOther>(Value1, Value2);
		}

		public CompareResult Compare(Index2<T> other)
		{
			var result = CompareHelper.CompareInt(Value1, other.Value1);
			// The row decides first, so this ordering matches the row-major order in which
			// SetInfo2 enumerates cells.
			return result != CompareResult.Equal ? result : CompareHelper.CompareInt(Value2, other.Value2);
		}

		public bool Equals(Index2<T> other) { return Value1 == other.Value1 && Value2 == other.Value2; }
		public override bool Equals(object obj) { return obj is Index2<T> other && Equals(other); }
		/// <summary>
		/// Multiplication binds tighter than XOR, so (1,2) hashes to 397 ^ 2 = 399.
		/// </summary>
		public override int GetHashCode() { return Value1 * 397 ^ Value2; }
		public override string ToString() { return Value1 + "_" + Value2; }

		public static bool operator ==(Index2<T> a, Index2<T> b) { return a.Equals(b); }
		public static bool operator !=(Index2<T> a, Index2<T> b) { return !a.Equals(b); }
	}

	/// <summary>
	/// The difference between two cells: for cells a and b, a.Plus(b.Minus(a)) equals b.
	/// </summary>
	public struct IndexDelta2<T>
	{
		public readonly int Value1;
		public readonly int Value2;

		public IndexDelta2(int value1, int value2)
		{
			Value1 = value1;
			Value2 = value2;
		}

		public int Row { get { return Value1; } }
		public int Column { get { return Value2; } }
	}

	/// <summary>One axis of a 2-D set: its 1-D set and the coordinate it reads or writes.</summary>
	public interface IProjector<TSet, T>
	{
		SetInfo1<T> SetInfo { get; }
		Index1<T> GetProj(Index2<TSet> coord);
		void SetProj(ref Index2<TSet> coord, Index1<T> value);
		void CopyProj(ref Index2<TSet> dest, Index2<TSet> source);
	}

	/// <summary>Counts, range and row-major traversal of a 2-D set; TSelf is the derived set.</summary>
	public class SetInfo2<TSelf> : IEnumerable<Index2<TSelf>>
	{
		public readonly int Count1;
		public readonly int Count2;
		public readonly int StartIndex1;
		public readonly int StartIndex2;

		public SetInfo2(int count1, int count2, int startIndex1, int startIndex2)
		{
			Count1 = count1;
			Count2 = count2;
			StartIndex1 = startIndex1;
			StartIndex2 = startIndex2;
		}

		public int RowCount { get { return Count1; } }
		public int ColumnCount { get { return Count2; } }

		public bool InRange(Index2<TSelf> index)
		{
			return index.Value1 >= StartIndex1 && index.Value1 < StartIndex1 + Count1
				&& index.Value2 >= StartIndex2 && index.Value2 < StartIndex2 + Count2;
		}

		/// <summary>Wraps both coordinates cyclically into range.</summary>
		public Index2<TSelf> Mod(Index2<TSelf> index)
		{
			// Offsets from the start are reduced by the count and then shifted back, so with
			// StartIndex1 1 and Count1 5, row 6 becomes offset 5, then 0, then row 1.
			return new Index2<TSelf>(
				StartIndex1 + Helper.Mod(index.Value1 - StartIndex1, Count1),
				StartIndex2 + Helper.Mod(index.Value2 - StartIndex2, Count2));
		}

		public Index2<TSelf> GetRandom(Random random)
		{
			// Random.Next(n) yields 0 to n-1, so the cell is uniform over the rectangle; a zero
			// count gives the start coordinate, and a negative count throws.
			return new Index2<TSelf>(StartIndex1 + random.Next(Count1), StartIndex2 + random.Next(Count2));
		}

		internal int GetInternalIndex(Index2<TSelf> index)
		{
			// Gives a row-major offset with no range check: start (1,1), Count2 4 and cell (2,3)
			// give 1*4 + 2 = 6, which is the seventh cell enumerated below.
			return (index.Value1 - StartIndex1) * Count2 + index.Value2 - StartIndex2;
		}

		public IEnumerator<Index2<TSelf>> GetEnumerator()
		{
			for (var i = 0; i < Count1; i++)
			{
				for (var j = 0; j < Count2; j++)
				{
					yield return new Index2<TSelf>(StartIndex1 + i, StartIndex2 + j);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>2-D set with row set T1 (Projector1) and column set T2 (Projector2).</summary>
	public class SetInfo2<TSelf, T1, T2> : SetInfo2<TSelf>
	{
		public readonly IProjector<TSelf, T1> Projector1;
		public readonly IProjector<TSelf, T2> Projector2;

		public SetInfo2(int count1, int count2, int startIndex1, int startIndex2)
			: base(count1, count2, startIndex1, startIndex2)
		{
			// Each axis set reuses that axis's count and start, so 1-D index numbers equal the
			// cell's coordinates, and GetIndex and the projectors copy values without any offset.
			Projector1 = new Projector<T1>(new SetInfo1<T1>(count1, startIndex1), true);
			Projector2 = new Projector<T2>(new SetInfo1<T2>(count2, startIndex2), false);
		}

		public Index2<TSelf> GetIndex(Index1<T1> row, Index1<T2> column)
		{
			return new Index2<TSelf>(row.Value, column.Value);
		}

		private class Projector<T> : IProjector<TSelf, T>
		{
			private readonly bool IsRow;

			public Projector(SetInfo1<T> setInfo, bool isRow)
			{
				SetInfo = setInfo;
				IsRow = isRow;
			}

			public SetInfo1<T> SetInfo { get; private set; }

			public Index1<T> GetProj(Index2<TSelf> coord)
			{
				return new Index1<T>(IsRow ? coord.Value1 : coord.Value2);
			}

			public void SetProj(ref Index2<TSelf> coord, Index1<T> value)
			{
				// Index2 fields are readonly, so the whole cell is replaced; the ref parameter is
				// what lets the caller's variable see the new value.
				coord = IsRow ? new Index2<TSelf>(value.Value, coord.Value2) : new Index2<TSelf>(coord.Value1, value.Value);
			}

			public void CopyProj(ref Index2<TSelf> dest, Index2<TSelf> source)
			{
				SetProj(ref dest, GetProj(source));
			}
		}
	}
}
