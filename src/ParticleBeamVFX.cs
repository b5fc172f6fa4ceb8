using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The hero's summon beam: its particles are sent from the hero toward where the summoned unit
	/// lands, so the object is turned toward that point and its emitters restarted.
	/// </summary>
	public class ParticleBeamVFX : MonoBehaviour
	{
		public void DoSummonBeamVisual(Vector3 targetPosition)
		{
			Vector3 toTarget = targetPosition - transform.position;
			if (toTarget.sqrMagnitude > 0f)
			{
				transform.rotation = Quaternion.LookRotation(toTarget);
			}

			foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
			{
				particles.Play();
			}
		}
	}
}
