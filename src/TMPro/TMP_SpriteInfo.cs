/*
 * Records a sprite's index together with its character index and vertex index.
 */
namespace TMPro
{
	public struct TMP_SpriteInfo
	{
		public int spriteIndex;

		public int characterIndex;

		public int vertexIndex;
	}
}
