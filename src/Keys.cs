namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A localization key chosen in the inspector.
	/// </summary>
	[System.Serializable]
	public class Keys
	{
		public string value;
	}
}
