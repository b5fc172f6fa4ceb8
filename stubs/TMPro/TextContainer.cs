// Stand-in for TextMeshPro's TextContainer: the box a world-space text is laid out in, keeping where the text is anchored.
using UnityEngine;

namespace TMPro
{
	public enum TextContainerAnchors
	{
		TopLeft = 0,
		Top = 1,
		TopRight = 2,
		Left = 3,
		Middle = 4,
		Right = 5,
		BottomLeft = 6,
		Bottom = 7,
		BottomRight = 8,
		Custom = 9
	}

	public class TextContainer : MonoBehaviour
	{
		[SerializeField]
		private TextContainerAnchors m_anchorPosition = TextContainerAnchors.Middle;

		public TextContainerAnchors anchorPosition { get { return m_anchorPosition; } set { m_anchorPosition = value; } }
	}
}
