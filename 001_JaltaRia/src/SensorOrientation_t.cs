/*
 * Gives each of eight LMN_ patterns, plus Unknown at zero, a fixed int code.
 */
namespace JaltaRia
{
	public enum SensorOrientation_t : int
	{
		Unknown = 0,
		LMN_000=1620,
		LMN_001=1601,
		LMN_010=1552,
		LMN_011=1541,
		LMN_100=532,
		LMN_101=581,
		LMN_110=592,
		LMN_111=513,
	}
}
