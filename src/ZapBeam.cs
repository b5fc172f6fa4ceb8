using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A beam from this object to a point: a line renderer gets both ends, any other beam is
	/// turned toward the point and stretched along its length to reach it.
	/// </summary>
	public class ZapBeam : MonoBehaviour
	{
		public void Zap(Vector3 targetPosition)
		{
			LineRenderer line = GetComponent<LineRenderer>();
			if (line != null)
			{
				line.useWorldSpace = true;
				line.SetVertexCount(2);
				line.SetPosition(0, transform.position);
				line.SetPosition(1, targetPosition);
				return;
			}

			Vector3 toTarget = targetPosition - transform.position;
			if (toTarget.sqrMagnitude > 0f)
			{
				transform.rotation = Quaternion.LookRotation(toTarget);
				Vector3 scale = transform.localScale;
				scale.z = toTarget.magnitude;
				transform.localScale = scale;
			}
		}
	}
}
