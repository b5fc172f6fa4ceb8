/*
 * Spawns the pooled area-damage reticle effect at a position and scales it to the range times two
 * on every axis. Nothing is scaled if the pool returns null.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public static class AOEDamageVisual
    {

        public static void SetupAOEDamageReticle(Vector3 position, float range)
        {
            GameObject CoverRadius = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("AOEDamageRetPowerFX", position, Quaternion.identity);
            if (CoverRadius != null)
            {
                CoverRadius.transform.localScale = new Vector3(range * 2, range * 2, range * 2);
            }
        }

    }
}
