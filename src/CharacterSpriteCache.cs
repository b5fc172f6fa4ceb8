/*
 * Caches one rendered sprite and body offset per asset config key. The first request renders the
 * sprite and later ones reuse it, and OnDestroy destroys every cached sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
public class CharacterSpriteCache : MonoBehaviour
{
	/**
	 * Contains cached character sprites, so only single sprite per Card.Config is generated
	 **/

	Dictionary<string, Pair<Sprite, Vector3>> spriteCache = new Dictionary<string, Pair<Sprite, Vector3>>();

	private void OnDestroy()
	{
		// Cleanup Sprites
		foreach (KeyValuePair<string, Pair<Sprite, Vector3>> pair in spriteCache) {
			Destroy(pair.Value.first);
		}
	}

	public Pair<Sprite, Vector3> GetSprite(GameObject prefab, string assetConfig, int textureWidth, Unit.State state = Unit.State.Standing, Direction direction = Direction.Right, bool isHero = false)
	{
		// Only assetConfig is the key, so on a hit the prefab, width, state, direction and hero
		// flag are ignored.
		if (!spriteCache.ContainsKey (assetConfig)) {
			Pair<Sprite,Vector3> spriteOffset = new Pair<Sprite, Vector3>();
			spriteOffset.first = RenderUtils.RenderToSprite (prefab, textureWidth, state, direction, isHero);
			UnitData unitData = prefab.GetComponent<UnitData>();
			// The offset comes from the prefab's UnitData body position, or is zero when it has
			// none.
			spriteOffset.second = unitData == null ? Vector3.zero : new Vector3(unitData.data.bodyPositionX, unitData.data.bodyPositionY, 0);
			spriteCache.Add(assetConfig, spriteOffset);
		}
		return spriteCache [assetConfig];
	}
}

}
