using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// A power's visual projectile: after a delay it flies in a straight line at a set speed to a
    /// point or to a unit, and stops there.
    /// </summary>
    public class ProjectilePowerFx : MonoBehaviour
    {
        /// <summary>
        /// The streak behind the projectile; switched off while it is placed, so no streak is drawn
        /// across the jump.
        /// </summary>
        public GameObject trailEffect;

        private Coroutine flight;

        /// <summary>
        /// Aims heightFactor of the way up the target's body. With followTarget the aim follows the
        /// unit as it moves; otherwise it is taken once, when the flight starts.
        /// </summary>
        public void CastProjectile(Unit target, float delay, float heightFactor, float speed, bool followTarget)
        {
            Vector3 aim = AimAt(target, heightFactor);
            StartFlight(delay, speed, () => followTarget && target != null ? AimAt(target, heightFactor) : aim);
        }

        public void CastProjectile(Vector3 targetPosition, float delay, float speed)
        {
            StartFlight(delay, speed, () => targetPosition);
        }

        private static Vector3 AimAt(Unit target, float heightFactor)
        {
            return target.transform.position + new Vector3(0f, heightFactor * target.sourceHeight, 0f);
        }

        private void StartFlight(float delay, float speed, System.Func<Vector3> aim)
        {
            if (flight != null)
            {
                StopCoroutine(flight);
            }
            flight = StartCoroutine(Fly(delay, speed, aim));
        }

        private IEnumerator Fly(float delay, float speed, System.Func<Vector3> aim)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            // Moves speed units a second until it reaches the aim; a speed of 0 or less lands at once.
            while (true)
            {
                Vector3 target = aim();
                Vector3 delta = target - transform.position;
                float step = speed * Time.deltaTime;
                if (speed <= 0f || delta.magnitude <= step)
                {
                    transform.position = target;
                    break;
                }
                transform.position += delta.normalized * step;
                yield return null;
            }

            flight = null;
        }
    }
}
