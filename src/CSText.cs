/*
 * Holds one dialog line's text, typing delay and display flags.
 */
namespace PrivoTro.DragonFire
{
	public class CSText
	{
		public string Text;
		public float TypingDelay;
		public bool IsTextAnimating;
		public bool IsDisplayed;
	}
}
