namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A character's role. It picks where a unit may walk and what it may target, its place in a
	/// formation and the AI's balance of types.
	/// </summary>
	public enum CharacterType
	{
		Melee,
		Ranged,
		Flying,
		Totem,
		Tank,
		Elf,
		Artillery,
		Assassin,
		Bruiser,
		Healing,
		AreaOfEffect,
		Swarm
	}
}
