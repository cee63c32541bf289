namespace GameLogic
{
	// a new profile is Unsellected, which is the tutorial: the difficulty panel asks for a mode
	public enum GameplayMode
	{
		Unsellected = 0,
		Tutorial = Unsellected,
		Easy = 1,
		Normal = 2,
		Expert = 3,
	}
}
