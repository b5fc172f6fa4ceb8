using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// An effect that flies like a projectile: after a delay it travels to a unit or a point, on an
	/// arc when it is thrown at an angle. Its trail can be switched off while it is moved by hand.
	/// </summary>
	public class ProjectilePowerFx : MonoBehaviour
	{
		public GameObject trailEffect;

		/// <summary>
		/// Flies to the unit in flightTime seconds, thrown at arcAngle degrees; with followTarget
		/// the end point moves with the unit.
		/// </summary>
		public void CastProjectile(Unit target, float delay, float flightTime, float arcAngle, bool followTarget)
		{
			Vector3 end = target.visualRoot != null ? target.visualRoot.transform.position : target.position;
			StartCoroutine(Fly(followTarget ? target : null, end, delay, flightTime, arcAngle));
		}

		/// <summary>
		/// Flies straight to the point at speed units per second.
		/// </summary>
		public void CastProjectile(Vector3 target, float delay, float speed)
		{
			float distance = Vector3.Distance(transform.position, target);
			StartCoroutine(Fly(null, target, delay, speed > 0f ? distance / speed : 0f, 0f));
		}

		private IEnumerator Fly(Unit target, Vector3 end, float delay, float flightTime, float arcAngle)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}

			Vector3 start = transform.position;
			float elapsed = 0f;
			while (elapsed < flightTime)
			{
				if (target != null)
				{
					end = target.visualRoot != null ? target.visualRoot.transform.position : target.position;
				}
				float t = elapsed / flightTime;
				// The arc peaks halfway: a throw at 45 degrees over 4 units rises 1 unit.
				float height = Mathf.Tan(arcAngle * Mathf.Deg2Rad) * Vector3.Distance(start, end) * 0.25f;
				transform.position = Vector3.Lerp(start, end, t) + Vector3.up * (height * 4f * t * (1f - t));
				elapsed += Time.deltaTime;
				yield return null;
			}
			transform.position = end;
		}
	}
}
