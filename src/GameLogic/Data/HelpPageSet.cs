namespace GameLogic
{
	// the pages of the help panel (Page_1..9)
	public class HelpPageSet : SetInfo1<HelpPageSet>
	{
		public HelpPageSet() : base(9, 1) { }
	}
}
