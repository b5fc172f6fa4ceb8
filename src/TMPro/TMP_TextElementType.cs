/*
 * Tells whether a text element is a character (0) or a sprite (1).
 */
namespace TMPro
{
	public enum TMP_TextElementType
	{
		Character = 0,
		Sprite = 1
	}
}
