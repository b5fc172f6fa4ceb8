/*
 * Lists the events that can trigger power-system behaviour, from card plays to animation triggers,
 * with None last. The values are implicit, so inserting a member shifts every later number.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	public enum TriggerType
	{
		CardPlayed,
		Spawned,
		Death,
		ChargedPowerActivated,
		Attacked,
		EnteredBattleField,
		EnteredRadius,
		TargetReached,
		ChildSpawned,
        DraggedWeaponSpecialPower,
        TappedWeaponSpecialPower,
		ProjectileHit,
		AnimationStarted,
		Counter,
		AnimationTrigger,
		None
	}
}
