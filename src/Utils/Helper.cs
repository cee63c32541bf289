/*
 * General helpers used across the game. They cover integer ranges and indexed enumeration, easing
 * curves and linear mapping between ranges, a modulo that never goes negative, in-place clamps and
 * swaps, random picks and best-by-key search over sequences, grid neighbours, and splitting of
 * paths at separators. None of them keeps state. The random ones use the caller's Random, so a
 * seeded generator gives repeatable picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
	public static class Helper
	{
		/// <summary>0 .. count-1; nothing when count &lt;= 0.</summary>
		public static IEnumerable<int> Traverse(int count)
		{
			return Enumerable.Range(0, Math.Max(0, count));
		}

		/// <summary>start, start+1, ... without end.</summary>
		public static IEnumerable<int> TraverseInteger(int start)
		{
			// The sequence never ends, so the caller must stop it, for example with Take.
			for (var i = start; ; i++)
			{
				yield return i;
			}
		}

		public static IEnumerable<ObjectIndexPair<T>> TraverseWithIndex<T>(this IEnumerable<T> source)
		{
			// Pairs each item with its position, counted from 0.
			return source.Select((item, index) => new ObjectIndexPair<T>(item, index));
		}

		// Easings 0..1 -> 0..1
		public static float Trivial(float t) { return t; }
		/// <summary>
		/// Starts fast and slows to a stop: t = 0.5 gives 0.75.
		/// </summary>
		public static float Slow(float t) { return 1f - (1f - t) * (1f - t); }
		/// <summary>
		/// Starts and ends slowly: t = 0.5 gives 0.5, and the slope is 0 at both ends.
		/// </summary>
		public static float Cos(float t) { return (1f - (float)Math.Cos(Math.PI * t)) / 2f; }
		/// <summary>Bump 0 -> 1 -> 0.</summary>
		public static float Impulse(float t) { return (float)Math.Sin(Math.PI * t); }

		public static float Interpolate(float t, float from, float to)
		{
			// Values of t outside 0..1 extrapolate past from or to.
			return from + (to - from) * t;
		}

		/// <summary>Centre of cell index of count equal cells between from and to.</summary>
		public static float Interpolate(int index, int count, float from, float to)
		{
			// Example: index 1 of 4 cells from 0 to 8 gives t = 1.5 / 4 = 0.375, which maps to 3.
			return Interpolate((index + 0.5f) / count, from, to);
		}

		public static float BackInterpolate(float x, float from, float to)
		{
			// The inverse of Interpolate: x = 3 between 0 and 8 gives 0.375.
			return (x - from) / (to - from);
		}

		public static int Mod(int a, int m)
		{
			var r = a % m;
			// The C# % keeps the sign of a, so negative results are shifted up by m: Mod(-1, 3)
			// gives -1 + 3 = 2.
			return r < 0 ? r + m : r;
		}

		public static float Mod(float a, float m)
		{
			var r = a % m;
			return r < 0 ? r + m : r;
		}

		public static void LimitDown<T>(ref T value, T min) where T : IComparable<T>
		{
			// Clamps the value in place. LimitUp below is the mirror for an upper bound.
			if (value.CompareTo(min) < 0)
			{
				value = min;
			}
		}

		public static void LimitUp<T>(ref T value, T max) where T : IComparable<T>
		{
			if (value.CompareTo(max) > 0)
			{
				value = max;
			}
		}

		public static string Digit2(int value)
		{
			// Pads to at least two digits: 5 gives "05", while 123 stays "123".
			return value.ToString("00");
		}

		public static void Swap<T>(ref T a, ref T b)
		{
			var t = a;
			a = b;
			b = t;
		}

		/// <summary>Removes a random element and returns it; default when the list is empty.</summary>
		public static T PeekRandom<T>(this List<T> list, Random random)
		{
			if (list.Count == 0)
			{
				return default(T);
			}
			// The element comes out of the list, so repeated calls never return the same element
			// twice.
			var index = random.Next(list.Count);
			var result = list[index];
			list.RemoveAt(index);
			return result;
		}

		public static T GetRandom<T>(this IEnumerable<T> source, Random random)
		{
			// Copies the source only when it is not already a list. The source must not be empty.
			var list = source as IList<T> ?? source.ToList();
			return list[random.Next(list.Count)];
		}

		public static T Maximize<T, TKey>(IEnumerable<T> source, Func<T, TKey> key) where TKey : ICompare<TKey>
		{
			return source.MaximizeCustom(key, (a, b) => a.Compare(b));
		}

		public static T Minimize<T, TKey>(IEnumerable<T> source, Func<T, TKey> key) where TKey : ICompare<TKey>
		{
			// Swapping the arguments of Compare makes MaximizeCustom pick the smallest key.
			return source.MaximizeCustom(key, (a, b) => b.Compare(a));
		}

		/// <summary>First element with the greatest key.</summary>
		public static T MaximizeCustom<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key, Func<TKey, TKey, CompareResult> compare)
		{
			var first = true;
			var best = default(T);
			var bestKey = default(TKey);
			foreach (var item in source)
			{
				var itemKey = key(item);
				// Only a strictly greater key replaces the current best, so among equal keys the
				// earliest one wins.
				if (first || compare(itemKey, bestKey) == CompareResult.Greater)
				{
					best = item;
					bestKey = itemKey;
					first = false;
				}
			}
			// An empty source gives default(T).
			return best;
		}

		public static string Envelope(this string s)
		{
			// Wraps the text in square brackets: "a" gives "[a]".
			return "[" + s + "]";
		}
	}

	public static class ArrayHelper
	{
		/// <summary>The four orthogonal neighbours, unchecked for range.</summary>
		public static IEnumerable<Index2<T>> TraverseNear<T>(Index2<T> index)
		{
			// The neighbours come in a fixed order: Value1 - 1, Value1 + 1, Value2 - 1, Value2 +
			// 1.
			yield return new Index2<T>(index.Value1 - 1, index.Value2);
			yield return new Index2<T>(index.Value1 + 1, index.Value2);
			yield return new Index2<T>(index.Value1, index.Value2 - 1);
			yield return new Index2<T>(index.Value1, index.Value2 + 1);
		}

		public static Maybe<T> Just<T>(T value)
		{
			return new Maybe<T>(value);
		}
	}

	public static class FilePathHelper
	{
		/// <summary>Splits at the first separator; (s, "") when there is none.</summary>
		public static void SplitLeft(string s, char separator, ref string left, ref string right)
		{
			var i = s.IndexOf(separator);
			// Example: "a/b/c" with '/' gives ("a", "b/c"). SplitRight gives ("a/b", "c").
			left = i < 0 ? s : s.Substring(0, i);
			right = i < 0 ? string.Empty : s.Substring(i + 1);
		}

		/// <summary>Splits at the last separator; ("", s) when there is none.</summary>
		public static void SplitRight(string s, char separator, out string left, out string right)
		{
			var i = s.LastIndexOf(separator);
			left = i < 0 ? string.Empty : s.Substring(0, i);
			// With no separator, i is -1, so Substring(0) returns the whole string.
			right = s.Substring(i + 1);
		}

		public static string GetFileName(string path)
		{
			// Both '/' and '\\' count as separators. With neither present, the whole path is
			// returned.
			return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
		}

		public static string RemoveExtension(string path)
		{
			var dot = path.LastIndexOf('.');
			// A dot counts only after the last separator: "dir.v/file" stays as it is, while
			// "dir/file.txt" gives "dir/file".
			return dot > path.LastIndexOfAny(new[] { '/', '\\' }) ? path.Substring(0, dot) : path;
		}
	}
}
