namespace GameLogic
{
	// LevelState writes Lock/Unlock, ProfileManager reads None/LockedByLevel: one value under both names
	public enum LockStatus
	{
		None = 0,
		Unlock = None,
		LockedByLevel = 1,
		Lock = LockedByLevel,
		LockedByPurchase = 2,
	}
}
