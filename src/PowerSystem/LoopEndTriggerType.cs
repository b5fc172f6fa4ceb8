/*
 * Lists the ways a loop can end: caster death, iteration count reached, or never.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	public enum LoopEndTriggerType
	{
		CasterDied,
		IterationCountReached,
		Never
	}
}
