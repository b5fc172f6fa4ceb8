namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Where a character's area attack goes off: No is a plain single-target hit, OnTarget splashes
	/// around the target, OnUnit around the attacker.
	/// </summary>
	public enum AOEAttackType
	{
		No,
		OnTarget,
		OnUnit
	}
}
