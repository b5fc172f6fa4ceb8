/*
 * Selects player A, player B or both teams.
 */
namespace PrivoTro.DragonFire
{
	public enum Team
	{
		PlayerA,
		PlayerB,
		Both
	}
}
