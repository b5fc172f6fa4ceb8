namespace PrivoTro.DragonFire
{
	/// <summary>
	/// How the avatar maker is entered: the new player's intro with both heroes, the
	/// customization that follows it, or a later visit from the menus.
	/// </summary>
	public enum AvatarMakerMode
	{
		FirstTimeIntro,
		FirstTimeCustomization,
		LaterTimeCustomization
	}
}
