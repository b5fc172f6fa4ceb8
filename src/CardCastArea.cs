namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Where on the field a card may be dropped: on the own half or anywhere.
	/// </summary>
	public enum CardCastArea
	{
		OwnSide,
		Anywhere
	}
}
