using System.IO;
using DataBaseLib;

namespace GameLogic
{
	// reads and writes the data files in the Resources folder itself, so that the editor can save levels and the palette
	public class ResourceFileLoader : IResourceLoader
	{
		private readonly string Folder;

		public ResourceFileLoader(string folder)
		{
			Folder = folder;
		}

		public string ReadAllText(string file)
		{
			return File.ReadAllText(Path.Combine(Folder, file));
		}

		public void WriteAllText(string path, string contents)
		{
			File.WriteAllText(Path.Combine(Folder, path), contents);
		}
	}
}
