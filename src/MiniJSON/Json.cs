using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>JSON text to and from plain objects: Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool, null.</summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			using (var document = JsonDocument.Parse(json))
			{
				return ToObject(document.RootElement);
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var property in element.EnumerateObject())
					{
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
					return element.TryGetInt64(out l) ? l : (object)element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void Write(Utf8JsonWriter writer, object obj)
		{
			if (obj == null)
			{
				writer.WriteNullValue();
			}
			else if (obj is string s)
			{
				writer.WriteStringValue(s);
			}
			else if (obj is bool b)
			{
				writer.WriteBooleanValue(b);
			}
			else if (obj is IDictionary dict)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dict)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (obj is IEnumerable list)
			{
				writer.WriteStartArray();
				foreach (var item in list)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (obj is float || obj is double || obj is decimal)
			{
				writer.WriteNumberValue(Convert.ToDouble(obj));
			}
			else if (obj is IConvertible)
			{
				writer.WriteNumberValue(Convert.ToInt64(obj));
			}
			else
			{
				writer.WriteStringValue(obj.ToString());
			}
		}
	}
}
