namespace DataBaseLib
{
	// reads (and, for the editor, writes) the game's data files
	public interface IResourceLoader
	{
		string ReadAllText(string file);
		void WriteAllText(string path, string contents);
	}
}
