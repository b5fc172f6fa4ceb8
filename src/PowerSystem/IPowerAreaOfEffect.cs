/*
 * Lets an implementer answer IsAOE with a single boolean.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	public interface IPowerAreaOfEffect
	{
		bool IsAOE();
	}
}
