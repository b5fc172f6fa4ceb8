/*
 * Chooses whether targeting covers ground units, flying units or both.
 */
namespace PrivoTro.DragonFire
{
	public enum TargetingType
	{
		Ground,
		Flying,
		Both
	}
}
