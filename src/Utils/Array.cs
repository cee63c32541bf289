using System;
using System.Collections;
using System.Collections.Generic;
using GameLogic;

namespace Utils
{
	/// <summary>One value per index of the 1-D set TSet, default(TValue) at first.</summary>
	public class Array1<TSet, TValue> : IEnumerable<TValue>
	{
		public readonly SetInfo1<TSet> SetInfo;
		private readonly TValue[] Values;

		public Array1(SetInfo1<TSet> setInfo)
		{
			SetInfo = setInfo;
			Values = new TValue[setInfo.Count];
		}

		public TValue this[Index1<TSet> index]
		{
			get { return Values[SetInfo.GetInternalIndex(index)]; }
			set { Values[SetInfo.GetInternalIndex(index)] = value; }
		}

		public TValue Get(Index1<TSet> index)
		{
			return this[index];
		}

		public void Set(Index1<TSet> index, TValue value)
		{
			this[index] = value;
		}

		public IEnumerable<Index1<TSet>> TraverseIndex()
		{
			return SetInfo;
		}

		public IEnumerable<ObjectIndexPair<Index1<TSet>, TValue>> TraverseWithIndex()
		{
			foreach (var index in SetInfo)
			{
				yield return new ObjectIndexPair<Index1<TSet>, TValue>(index, this[index]);
			}
		}

		public Maybe<Index1<TSet>> FindIndex(Func<TValue, bool> predicate)
		{
			foreach (var index in SetInfo)
			{
				if (predicate(this[index]))
				{
					return new Maybe<Index1<TSet>>(index);
				}
			}
			return Maybe<Index1<TSet>>.Nothing();
		}

		public void Shuffle(Random random)
		{
			for (var i = Values.Length - 1; i > 0; i--)
			{
				Helper.Swap(ref Values[i], ref Values[random.Next(i + 1)]);
			}
		}

		public IEnumerator<TValue> GetEnumerator()
		{
			return ((IEnumerable<TValue>)Values).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>One value per cell of the 2-D set TSet, default(TValue) at first.</summary>
	public class Array2<TSet, TValue> : IEnumerable<TValue> where TSet : SetInfo2<TSet>
	{
		public readonly TSet SetInfo;
		private readonly TValue[] Values;

		public Array2(TSet setInfo)
		{
			SetInfo = setInfo;
			Values = new TValue[setInfo.Count1 * setInfo.Count2];
		}

		public TValue this[Index2<TSet> index]
		{
			get { return Values[SetInfo.GetInternalIndex(index)]; }
			set { Values[SetInfo.GetInternalIndex(index)] = value; }
		}

		public TValue Get(Index2<TSet> index)
		{
			return this[index];
		}

		public void Set(Index2<TSet> index, TValue value)
		{
			this[index] = value;
		}

		public void Swap(Index2<TSet> a, Index2<TSet> b)
		{
			Helper.Swap(ref Values[SetInfo.GetInternalIndex(a)], ref Values[SetInfo.GetInternalIndex(b)]);
		}

		public IEnumerable<Index2<TSet>> TraverseIndex()
		{
			return SetInfo;
		}

		public IEnumerable<ObjectIndexPair<Index2<TSet>, TValue>> TraverseWithIndex()
		{
			foreach (var index in SetInfo)
			{
				yield return new ObjectIndexPair<Index2<TSet>, TValue>(index, this[index]);
			}
		}

		public Maybe<Index2<TSet>> FindIndex(Func<TValue, bool> predicate)
		{
			foreach (var index in SetInfo)
			{
				if (predicate(this[index]))
				{
					return new Maybe<Index2<TSet>>(index);
				}
			}
			return Maybe<Index2<TSet>>.Nothing();
		}

		public IEnumerator<TValue> GetEnumerator()
		{
			return ((IEnumerable<TValue>)Values).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
