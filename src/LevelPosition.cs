/*
 * Marks a position in the level. Each instance adds itself to the shared static positions list on
 * Awake, removes itself on OnDestroy, and is drawn in the editor as a yellow unit cube.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {

	public class LevelPosition : MonoBehaviour {

		public static readonly List<LevelPosition> positions = new List<LevelPosition>();

		private static readonly Color gizmoColor = Color.yellow;
		private static readonly Vector3 gizmoSize = Vector3.one;

		protected virtual void Awake() {
			positions.Add(this);
		}

		protected virtual void OnDestroy() {
			positions.Remove(this);
		}

		private void OnDrawGizmos() {

			Color oldColor = Gizmos.color;

			Gizmos.color = gizmoColor;

			Gizmos.DrawCube(transform.position, gizmoSize);

			Gizmos.color = oldColor;

		}

	}

}
