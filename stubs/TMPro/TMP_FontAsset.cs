// Stand-in for TextMeshPro's font asset: a named placeholder that text components refer to; it holds no glyphs.
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
	}
}
