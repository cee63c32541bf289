/*
 * Converts between JSON text and plain objects with System.Text.Json. Deserialize walks the parsed
 * document into dictionaries, lists, strings, longs, doubles, bools and null, copying every value
 * out before the document is disposed. Serialize hands the object to JsonSerializer with relaxed
 * escaping.
 */
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>JSON text to and from plain objects: Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool, null.</summary>
	public static class Json
	{
		private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static object Deserialize(string json)
		{
			using (var document = JsonDocument.Parse(json))
			{
				return ToObject(document.RootElement);
			}
		}

		public static string Serialize(object obj)
		{
			return JsonSerializer.Serialize(obj, WriteOptions);
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var property in element.EnumerateObject())
					{
						// A repeated property name keeps the last value.
						dict[property.Name] = ToObject(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long l;
					// Numbers that fit a long become long and all others double; e.g. 3 gives 3L,
					// while 3.5 and 1e30 give doubles.
					return element.TryGetInt64(out l) ? l : (object)element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					// Null, and any kind not listed above, becomes null.
					return null;
			}
		}
	}
}
