using System.Collections.Generic;

namespace MiniJSON
{
	/// <summary>Reads its fields from a JSON object.</summary>
	public interface IDeserializable
	{
		void Deserialize(Dictionary<string, object> dict);
	}

	/// <summary>Writes its fields to a JSON object.</summary>
	public interface ISerializable
	{
		void Serialize(Dictionary<string, object> dict);
	}
}
