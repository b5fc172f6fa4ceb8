namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Character cards spawn a unit and carry a CharacterConfig; spell cards do not.
	/// </summary>
	public enum CardType
	{
		Character,
		Spell
	}
}
