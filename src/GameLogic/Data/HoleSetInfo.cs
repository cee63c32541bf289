namespace GameLogic
{
	// the holes of a fifteen puzzle, 0-based
	public class HoleSetInfo : SetInfo1<HoleSetInfo>
	{
		public HoleSetInfo(int holeCount) : base(holeCount, 0) { }
	}
}
