/*
 * Keeps a reticle's indicator line pinned in x to the battle area's scroll offset and
 * counter-scales it against this object's scale. For a PlayerB local team, Awake turns the line
 * around and rotates its arrow particles, restarting the particle system so the new start rotation
 * is used.
 */
using UnityEngine;
using PrivoTro.DragonFire;

public class TargetReticleScript : MonoBehaviour {
	public Transform indicatorLine;
		
	public TargetReticleScript ()
	{
	}

    void Awake() {
        if (PrivoTro.DragonFire.SingletonMonoBehaviour<PrivoTro.DragonFire.BattleField>.Instance.handler.Logic.LocalTeam
            == PrivoTro.DragonFire.Team.PlayerB && indicatorLine != null) {
            indicatorLine.transform.localEulerAngles = new Vector3(-90, 180, 0);
            Transform arrows = indicatorLine.FindChild("arrows");
            ParticleSystem ps = arrows.gameObject.GetComponent<ParticleSystem>();
            ps.startRotation = -Mathf.PI/2;

            ps.Stop();
            ps.Play();
        }
    }

	public void Update () 
	{
		if (indicatorLine != null) {
			indicatorLine.localScale = new Vector3 (3 / transform.localScale.x, 1 / transform.localScale.y, 1 / transform.localScale.z);
			indicatorLine.position = new Vector3 (SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.scrollOffset, indicatorLine.position.y, indicatorLine.position.z);
		}
	}
}
