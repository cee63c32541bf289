namespace GameLogic
{
	// the store items (ItemTable.Index)
	public class ItemSet : SetInfo1<ItemSet>
	{
		public ItemSet() : base(3, 1) { }
	}
}
