/*
 * Lists sprite asset import formats: None or TexturePacker.
 */
namespace TMPro.SpriteAssetUtilities
{
	public enum SpriteAssetImportFormats
	{
		None,
		TexturePacker
	}
}
