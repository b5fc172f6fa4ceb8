/*
 * Picks the friendly side, the enemy side or both.
 */
namespace PrivoTro.DragonFire
{
	public enum Side
	{
		Friendly,
		Enemy,
		Both
	}
}
