namespace DataBaseLib
{
	// the files come from several versions of the game: each meaning has one value under all its names
	public enum BonusType
	{
		None = 0,
		Unknown = None,
		Eye = 1,
		PointsBoost = Eye,
		ShowEye = Eye,
		Area = 2,
		RevealRectangle = Area,
		ShowArea = Area,
		Fill = 3,
		OneClickFill = Fill,
		Blast = 4,
		Bomb = Blast,
		Heart = 5,
		Life = Heart,
		LifeRestoration = Heart,
		Money = 6,
	}
}
