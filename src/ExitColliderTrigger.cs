/*
 * Fires the collider trigger when a matching unit leaves the collider.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {

	[AddComponentMenu("Levels/Triggers/ExitColliderTrigger")]
	public class ExitColliderTrigger : ColliderTrigger {

		protected void OnTriggerExit (Collider other) {
			CheckColliderAndTrigger(other.gameObject);
		}

	}

}
