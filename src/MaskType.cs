/*
 * Names two masks, A and B, plus NoMask for the unmasked case.
 */
namespace PrivoTro.DragonFire
{
	public enum MaskType
	{
		MaskA,
		MaskB,
		NoMask
	}
}
