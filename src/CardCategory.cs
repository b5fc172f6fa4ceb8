namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Card rarity by CardConfig.rarityLevel: 0 common, 1 rare, 2 epic, 3 legendary.
	/// </summary>
	public enum CardCategory
	{
		COMMON,
		RARE,
		EPIC,
		LEGENDARY
	}
}
