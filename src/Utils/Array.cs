/*
 * Fixed-size arrays indexed by typed set indices. ArrayBase stores its values in a flat array at
 * the positions given by the set's GetInternalIndex, and walks the indices in the set's own order.
 * Array1 covers one-dimensional sets and adds an in-place shuffle. Array2 covers two-dimensional
 * sets of Count1 by Count2 cells and adds a swap of two cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameLogic;

namespace Utils
{
	/// <summary>One value per index of a set, default(TValue) at first; the set gives the order and the position of each index.</summary>
	public abstract class ArrayBase<TIndex, TValue> : IEnumerable<TValue>
	{
		private readonly IEnumerable<TIndex> Indices;
		protected readonly Func<TIndex, int> GetInternalIndex;
		protected readonly TValue[] Values;

		protected ArrayBase(IEnumerable<TIndex> indices, int count, Func<TIndex, int> getInternalIndex)
		{
			Indices = indices;
			GetInternalIndex = getInternalIndex;
			Values = new TValue[count];
		}

		public TValue this[TIndex index]
		{
			get { return Values[GetInternalIndex(index)]; }
			set { Values[GetInternalIndex(index)] = value; }
		}

		public TValue Get(TIndex index)
		{
			return this[index];
		}

		public void Set(TIndex index, TValue value)
		{
			this[index] = value;
		}

		public IEnumerable<TIndex> TraverseIndex()
		{
			return Indices;
		}

		public IEnumerable<ObjectIndexPair<TIndex, TValue>> TraverseWithIndex()
		{
			// The sequence is lazy: each value is read when the sequence is enumerated, so writes
			// made before then show up.
			return Indices.Select(index => new ObjectIndexPair<TIndex, TValue>(index, this[index]));
		}

		/// <summary>
		/// Returns the first index in set order whose value matches, or Nothing if none does.
		/// </summary>
		public Maybe<TIndex> FindIndex(Func<TValue, bool> predicate)
		{
			foreach (var index in Indices)
			{
				if (predicate(this[index]))
				{
					return new Maybe<TIndex>(index);
				}
			}
			return Maybe<TIndex>.Nothing();
		}

		public IEnumerator<TValue> GetEnumerator()
		{
			// Enumerates in storage order, which may differ from the order of TraverseIndex.
			return ((IEnumerable<TValue>)Values).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class Array1<TSet, TValue> : ArrayBase<Index1<TSet>, TValue>
	{
		public readonly SetInfo1<TSet> SetInfo;

		public Array1(SetInfo1<TSet> setInfo) : base(setInfo, setInfo.Count, setInfo.GetInternalIndex)
		{
			SetInfo = setInfo;
		}

		public void Shuffle(Random random)
		{
			// A Fisher-Yates shuffle: each position i, from the end down, swaps with a random
			// position in 0..i. The values move and the indices stay.
			for (var i = Values.Length - 1; i > 0; i--)
			{
				Helper.Swap(ref Values[i], ref Values[random.Next(i + 1)]);
			}
		}
	}

	public class Array2<TSet, TValue> : ArrayBase<Index2<TSet>, TValue> where TSet : SetInfo2<TSet>
	{
		public readonly TSet SetInfo;

		/// <summary>
		/// One slot per cell, e.g. 3 by 4 cells give 12 slots.
		/// </summary>
		public Array2(TSet setInfo) : base(setInfo, setInfo.Count1 * setInfo.Count2, setInfo.GetInternalIndex)
		{
			SetInfo = setInfo;
		}

		public void Swap(Index2<TSet> a, Index2<TSet> b)
		{
			Helper.Swap(ref Values[GetInternalIndex(a)], ref Values[GetInternalIndex(b)]);
		}
	}
}
