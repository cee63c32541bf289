using System.Collections.Generic;

namespace GameLogic
{
	public class ApplicationConfig
	{
		// the languages of the texts files (Resources/Texts_<id>.json), in the order of the language window
		public readonly IEnumerable<string> UsedLanguageList = new[] { "en", "ru" };
		public readonly string DefaultLanguageId = "en";
		// the folder of an older version's profiles next to persistentDataPath; null: nothing to copy
		public readonly string OldVersionProfilePath = null;
	}
}
