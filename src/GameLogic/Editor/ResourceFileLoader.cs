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

		public bool Exists(string file)
		{
			return File.Exists(Path.Combine(Folder, file));
		}

		public string ReadAllText(string file)
		{
			return File.ReadAllText(Path.Combine(Folder, file));
		}

		public byte[] ReadAllBytes(string file)
		{
			return File.ReadAllBytes(Path.Combine(Folder, file));
		}

		public void WriteAllText(string path, string contents)
		{
			File.WriteAllText(Path.Combine(Folder, path), contents);
		}
	}
}
