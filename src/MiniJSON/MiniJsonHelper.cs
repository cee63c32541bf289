/*
 * Maps between typed objects and the plain dictionaries, lists and scalars that Json reads and
 * writes. Serialization fills a fresh dictionary through ISerializable.Serialize. Deserialization
 * hands the parsed object to a converter function. The Convert helpers build those functions and
 * can be nested: ConvertList(ConvertType<T>) reads a list of objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiniJSON
{
	/// <summary>Typed reading and writing of fields over the plain objects of Json.</summary>
	public static class MiniJsonHelper
	{
		public static string Serialize<T>(T obj) where T : ISerializable
		{
			// Builds the dictionary first through SerializeType, then turns it into text.
			return Json.Serialize(SerializeType(obj));
		}

		public static T Deserialize<T>(string json, Func<object, T> converter)
		{
			// The converter receives whatever Json.Deserialize returned, so it has to match the
			// top-level shape of the text.
			return converter(Json.Deserialize(json));
		}

		/// <summary>Reads the field when the key is present, otherwise leaves it as it is.</summary>
		public static void Deserialize<T>(this Dictionary<string, object> dict, ref T field, string name, Func<object, T> converter)
		{
			object value;
			// When the key is missing, the value the field held before the call stays in place.
			if (dict.TryGetValue(name, out value))
			{
				field = converter(value);
			}
		}

		public static void Add<T, TResult>(this Dictionary<string, object> dict, string name, T value, Func<T, TResult> serializer)
		{
			// Dictionary.Add throws when the name is already present, so each field name may be
			// written only once.
			dict.Add(name, serializer(value));
		}

		public static T ConvertType<T>(object obj) where T : IDeserializable, new()
		{
			var result = new T();
			// The cast throws when the JSON value is not an object.
			result.Deserialize((Dictionary<string, object>)obj);
			return result;
		}

		public static Func<object, List<T>> ConvertList<T>(Func<object, T> itemConverter)
		{
			// A null value gives a null list rather than an empty one. SerializeList mirrors this.
			return obj => obj == null ? null : ((List<object>)obj).Select(itemConverter).ToList();
		}

		public static Func<object, T> ConvertEnum<T>(Func<int, T> fromInt)
		{
			// Enums are read as integers and passed to the caller's mapping.
			return obj => fromInt(ConvertInt(obj));
		}

		public static int ConvertInt(object obj)
		{
			return Convert.ToInt32(obj);
		}

		public static bool ConvertBool(object obj)
		{
			return Convert.ToBoolean(obj);
		}

		public static string ConvertString(object obj)
		{
			return obj == null ? null : obj.ToString();
		}

		public static Dictionary<string, object> SerializeType<T>(T value) where T : ISerializable
		{
			var dict = new Dictionary<string, object>();
			value.Serialize(dict);
			return dict;
		}

		public static Func<List<T>, List<TResult>> SerializeList<T, TResult>(Func<T, TResult> itemSerializer)
		{
			return list => list == null ? null : list.Select(itemSerializer).ToList();
		}
	}
}
