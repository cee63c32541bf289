/*
 * Three explosion effect kinds, numbered 0 to 2 by declaration order.
 */
namespace GameLogic
{
	public enum ExplosionType
	{
		PuzleWaveRed,
		Explosion1,
		Sparcle,
	}
}
