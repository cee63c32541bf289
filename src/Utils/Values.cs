/*
 * Small shared value types. Maybe<T> holds an optional value, Cortege2 and Cortege3 are immutable
 * tuples, and the ObjectIndexPair structs tie a value to its position. CompareResult and
 * ICompare<T> give a three-way comparison, which CompareHelper's extension methods turn into
 * boolean tests and chain lexicographically.
 */
using System;

namespace Utils
{
	/// <summary>A value or nothing; default is Nothing.</summary>
	public struct Maybe<T>
	{
		private readonly T JustValue;
		public bool IsJust { get; private set; }

		/// <summary>
		/// Passing null for a reference type still gives Just, holding null.
		/// </summary>
		public Maybe(T value)
		{
			JustValue = value;
			IsJust = true;
		}

		public static Maybe<T> Nothing()
		{
			return new Maybe<T>();
		}

		public bool IsNothing { get { return !IsJust; } }

		public T Value
		{
			get
			{
				if (!IsJust)
				{
					throw new InvalidOperationException("Maybe is Nothing");
				}
				return JustValue;
			}
		}

		public void SetToNull()
		{
			// Assigning this resets the whole struct, IsJust included. Only the variable the call
			// is made on changes, so calling it on a copy, such as one returned by a property,
			// leaves the original as it was.
			this = Nothing();
		}
	}

	public class Cortege2<T1, T2>
	{
		public readonly T1 First;
		public readonly T2 Second;

		public Cortege2(T1 first, T2 second)
		{
			First = first;
			Second = second;
		}
	}

	public class Cortege3<T1, T2, T3>
	{
		public readonly T1 First;
		public readonly T2 Second;
		public readonly T3 Third;

		public Cortege3(T1 first, T2 second, T3 third)
		{
			First = first;
			Second = second;
			Third = third;
		}
	}

	/// <summary>An element with its 0-based position.</summary>
	public struct ObjectIndexPair<T>
	{
		public readonly T Object;
		public readonly int Index;

		public ObjectIndexPair(T obj, int index)
		{
			Object = obj;
			Index = index;
		}
	}

	/// <summary>A value with its index (index type first).</summary>
	public struct ObjectIndexPair<TIndex, TObject>
	{
		public readonly TIndex Index;
		public readonly TObject Object;

		public ObjectIndexPair(TIndex index, TObject obj)
		{
			Index = index;
			Object = obj;
		}
	}

	public enum CompareResult
	{
		Less,
		Equal,
		Greater,
	}

	public interface ICompare<T>
	{
		CompareResult Compare(T other);
	}

	public static class CompareHelper
	{
		public static bool IsEqual<T>(this T a, T b) where T : ICompare<T>
		{
			return a.Compare(b) == CompareResult.Equal;
		}

		public static bool NotEqual<T>(this T a, T b) where T : ICompare<T>
		{
			return a.Compare(b) != CompareResult.Equal;
		}

		public static bool Greater<T>(this T a, T b) where T : ICompare<T>
		{
			return a.Compare(b) == CompareResult.Greater;
		}

		public static bool Less<T>(this T a, T b) where T : ICompare<T>
		{
			return a.Compare(b) == CompareResult.Less;
		}

		public static bool GreaterOrEqual<T>(this T a, T b) where T : ICompare<T>
		{
			// This is anything but Less, that is, Equal or Greater.
			return a.Compare(b) != CompareResult.Less;
		}

		/// <summary>Lexicographic: the first comparer that does not answer Equal decides.</summary>
		public static CompareResult CompareList<T>(T a, T b, params Func<T, T, CompareResult>[] comparers)
		{
			// Later comparers are not called once one decides, and an empty comparer list gives
			// Equal.
			foreach (var comparer in comparers)
			{
				var result = comparer(a, b);
				if (result != CompareResult.Equal)
				{
					return result;
				}
			}
			return CompareResult.Equal;
		}

		public static CompareResult CompareInt(int a, int b)
		{
			// Uses comparisons rather than subtraction, so extremes such as int.MinValue against 1
			// cannot overflow; for example, CompareInt(2, 5) is Less.
			return a < b ? CompareResult.Less : a > b ? CompareResult.Greater : CompareResult.Equal;
		}
	}

	public class ImpossibleHappenException : Exception
	{
	}

	public class ImpossibleCaseException : Exception
	{
	}

	public class NotActualException : Exception
	{
	}
}
