// Stand-in for the engine's CullingGroup: bounding spheres tested for real against the target camera's view.
using System;

namespace UnityEngine
{
	public struct BoundingSphere
	{
		public Vector3 position;
		public float radius;

		public BoundingSphere(Vector3 pos, float rad)
		{
			position = pos;
			radius = rad;
		}
	}

	public class CullingGroup : IDisposable
	{
		private BoundingSphere[] spheres = new BoundingSphere[0];
		private int count;

		public Camera targetCamera { get; set; }

		public void SetBoundingSpheres(BoundingSphere[] array)
		{
			spheres = array;
		}

		public void SetBoundingSphereCount(int count)
		{
			this.count = count;
		}

		/// Whether the sphere lies at least partly inside the target camera's view volume.
		public bool IsVisible(int index)
		{
			// Computed on each call; the engine answers from its last culling pass instead.
			if (index < 0 || index >= count || targetCamera == null)
			{
				return false;
			}
			Camera cam = targetCamera;
			BoundingSphere s = spheres[index];
			Vector3 p = cam.worldToCameraMatrix.MultiplyPoint3x4(s.position);
			float depth = -p.z, r = s.radius;
			if (depth + r < cam.nearClipPlane || depth - r > cam.farClipPlane)
			{
				return false;
			}
			if (cam.orthographic)
			{
				float h = cam.orthographicSize;
				return Math.Abs(p.y) <= h + r && Math.Abs(p.x) <= h * cam.aspect + r;
			}
			float tanV = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad), tanH = tanV * cam.aspect;
			return (Math.Abs(p.y) - depth * tanV) / (float)Math.Sqrt(1f + tanV * tanV) <= r
				&& (Math.Abs(p.x) - depth * tanH) / (float)Math.Sqrt(1f + tanH * tanH) <= r;
		}

		public void Dispose()
		{
			spheres = new BoundingSphere[0];
			count = 0;
			targetCamera = null;
		}
	}
}
