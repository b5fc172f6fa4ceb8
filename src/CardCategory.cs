namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Card rarity, in the order of CardConfig.rarityLevel.
	/// </summary>
	public enum CardCategory
	{
		COMMON = 0,
		RARE = 1,
		EPIC = 2,
		LEGENDARY = 3,
	}
}
