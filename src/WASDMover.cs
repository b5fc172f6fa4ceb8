/*
 * Pushes a Rigidbody on the XZ plane from WASD keys with impulses, adding force only while its
 * speed toward the pressed direction is below MaxVelocity.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class WASDMover : MonoBehaviour {

		public float F = 4f;
		public float MaxVelocity = 3f;
		// Update is called once per frame
		void Update () {
			var body = GetComponent<Rigidbody>();
			var newF = Vector3.zero;

			if (Input.GetKey(KeyCode.D))
			{
				newF.x += F;
			}
			if (Input.GetKey(KeyCode.A))
			{
				newF.x += -F;
			}
			if (Input.GetKey(KeyCode.W))
			{
				newF.z += F;
			}
			if (Input.GetKey(KeyCode.S))
			{
				newF.z += -F;
			}

			// Opposite keys cancel to zero force, and zero.normalized is zero, so vel is 0 and
			// AddForce adds nothing. Diagonal input pushes with F times the square root of 2.
			var vel = Vector3.Dot(body.velocity, newF.normalized);

			if (vel < MaxVelocity)
				body.AddForce(newF, ForceMode.Impulse);
		}
	}
}
