namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A countdown label: Update writes the seconds left as days, hours, minutes and seconds.
	/// </summary>
	[System.Serializable]
	public class TextTimer
	{
		public DragonFireText text;

		public void Update(uint seconds)
		{
			if (text != null)
			{
				text.Text = TimeUtil.TimeStampToStringDHMS(seconds);
			}
		}
	}
}
