namespace GameLogic
{
	// a level of LevelDataBase: its number, file name and picture
	public class LevelPair
	{
		public LevelNumber LevelNumber;
		public string LevelName;
		public LevelData LevelData;

		public LevelPair(LevelNumber levelNumber, string levelName, LevelData levelData)
		{
			LevelNumber = levelNumber;
			LevelName = levelName;
			LevelData = levelData;
		}
	}
}
