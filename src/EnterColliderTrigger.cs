/*
 * Fires the collider trigger when a matching unit enters the collider, and draws the collider in
 * the editor as a translucent white box.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {

	[AddComponentMenu("Levels/Triggers/EnterColliderTrigger")]
	public class EnterColliderTrigger : ColliderTrigger {

		private static readonly Color floorBoundaries = new Color(1f, 1f, 1f, 0.2f);

		protected void OnTriggerEnter (Collider other) {
			CheckColliderAndTrigger(other.gameObject);
		}

		private void OnDrawGizmos() {
			GizmoUtility.drawColliderCube(transform, floorBoundaries);
		}

	}

}
