/*
 * On Start, copies this object's focus distance onto the CameraFocus singleton and, if a
 * BossEntranceAndDeath exists in the scene, its boss name offset.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
public class FocusConfigOverride : MonoBehaviour {
 
    [Header("Overrides")]
    public float distanceFromTargetOnFocus = 20;
    public float bossNameOffset = 0.5f;

	void Start () {
        SingletonMonoBehaviour<CameraFocus>.Instance.distanceFromTargetOnFocus = distanceFromTargetOnFocus;
        var bossEntranceAndDeath = FindObjectOfType<BossEntranceAndDeath>();
        if (bossEntranceAndDeath != null)
        {
            bossEntranceAndDeath.bossNameOffSet = bossNameOffset;
        }
	}
}
}
