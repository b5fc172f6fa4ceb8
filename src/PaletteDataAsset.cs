/*
 * A project asset that stores a color list and can be created from the DragonFire create menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "DragonFire/New palette asset", fileName = "New Palette Asset")]
public class PaletteDataAsset : ScriptableObject
{
	[SerializeField]
	public Color[] colors;
}
