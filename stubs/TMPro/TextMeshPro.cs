// Stand-in for TextMeshPro's world-space text component, laid out in the TextContainer beside it.
using UnityEngine;

namespace TMPro
{
	[RequireComponent(typeof(TextContainer))]
	public class TextMeshPro : TMP_Text
	{
		public TextContainer textContainer { get { return GetComponent<TextContainer>(); } }
	}
}
