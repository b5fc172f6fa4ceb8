namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Messenger event names.
	/// </summary>
	public static class MessageType
	{
		public const string DisplayTooltip = "DisplayTooltip";
		public const string HideTooltip = "HideTooltip";
	}
}
