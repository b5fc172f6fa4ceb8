using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The hero's summon beam: particles streaming from the hero's hand to where the summoned unit
    /// appears. The emitters point along +X, so the effect is turned to the target and the
    /// particles live just long enough to cross the distance.
    /// </summary>
    public class ParticleBeamVFX : MonoBehaviour
    {
        public Vector3 targetPos { get; private set; }

        public void DoSummonBeamVisual(Vector3 targetPos)
        {
            this.targetPos = targetPos;

            Vector3 delta = targetPos - transform.position;
            if (delta.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.FromToRotation(Vector3.right, delta);
            }

            float distance = delta.magnitude;
            foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
            {
                if (particle.startSpeed > 0f)
                {
                    particle.startLifetime = distance / particle.startSpeed;
                }
                particle.Play(false);
            }
        }
    }
}
