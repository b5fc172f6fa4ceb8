/*
 * Marks a caret position as none, left or right.
 */
namespace TMPro
{
	public enum CaretPosition
	{
		None,
		Left,
		Right
	}
}
