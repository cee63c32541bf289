namespace DataBaseLib
{
	// reads (and, for the editor, writes) the game's data files
	public interface IResourceLoader
	{
		bool Exists(string file);
		string ReadAllText(string file);
		byte[] ReadAllBytes(string file);
		void WriteAllText(string path, string contents);
	}
}
