/*
 * Lists end conditions for the power system, numbered explicitly. Never is 0, so an unset field of
 * this type defaults to Never.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	public enum EndTriggerType
	{
		Never = 0,
		ElapsedTimeSinceActivation = 1,
		CasterDied = 2,
		LeftRadius = 3,
		TargetReached = 4,
		UnitDied = 5,
		TargetChanged = 6,
		AllSelectedUnitsDied = 7,
		CasterAttacked = 8
	}
}
