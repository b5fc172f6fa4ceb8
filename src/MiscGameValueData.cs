/*
 * Enumerates miscellaneous game values, with the first member numbered 1 rather than 0.
 */
namespace PrivoTro.DragonFire
{
	public enum MiscGameValueData
	{
		WalletExposure = 1,
	}
}
