namespace GameLogic
{
	// the levels of the database (LevelTable.Index)
	public class LevelSet : SetInfo1<LevelSet>
	{
		public LevelSet() : base(4, 1) { }
	}
}
