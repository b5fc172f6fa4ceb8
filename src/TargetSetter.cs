using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Keeps a beam effect aimed at its target every frame: a fixed point, or a transform plus an
	/// offset that the beam follows as it moves.
	/// </summary>
	public class TargetSetter : MonoBehaviour
	{
		private Transform targetTransform;
		private Vector3 targetPosition;
		private ZapBeam beam;

		public void SetTargetPosition(Vector3 position)
		{
			targetTransform = null;
			targetPosition = position;
			Aim();
		}

		public void SetTargetTransform(Transform target)
		{
			SetTargetTransform(target, Vector3.zero);
		}

		public void SetTargetTransform(Transform target, Vector3 offset)
		{
			targetTransform = target;
			targetPosition = offset;
			Aim();
		}

		void LateUpdate()
		{
			Aim();
		}

		private void Aim()
		{
			if (beam == null)
			{
				beam = gameObject.GetOrAddComponent<ZapBeam>();
			}
			beam.Zap(targetTransform != null ? targetTransform.position + targetPosition : targetPosition);
		}
	}
}
