// Stand-in for the engine's physics: colliders with real world bounds, ray and sphere casts against those bounds, rigidbodies that keep their velocity; no simulation runs.
using System;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

	public class PhysicMaterial : Object
	{
		public PhysicMaterial() : this("")
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}

		public float dynamicFriction { get; set; } = 0.6f;
		public float staticFriction { get; set; } = 0.6f;
		public float bounciness { get; set; }
		public PhysicMaterialCombine frictionCombine { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
	}

	public class Collider : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private bool m_IsTrigger;
		[SerializeField] private PhysicMaterial m_Material;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		public PhysicMaterial material
		{
			get { return m_Material ?? (m_Material = new PhysicMaterial("Default (Instance)")); }
			set { m_Material = value; }
		}

		/// The world-space box around the collider's shape.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = m.MultiplyPoint3x4(local.center);
				Vector3 e = local.extents;
				Vector3 ax = m.MultiplyVector(new Vector3(e.x, 0f, 0f)), ay = m.MultiplyVector(new Vector3(0f, e.y, 0f)), az = m.MultiplyVector(new Vector3(0f, 0f, e.z));
				Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(c, ext * 2f);
			}
		}

		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] internal Vector3 m_Center;
		[SerializeField] internal Vector3 m_Size = Vector3.one;

		internal override Bounds LocalBounds { get { return new Bounds(m_Center, m_Size); } }
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] private Vector3 m_Center;
		[SerializeField] private float m_Radius = 0.5f;
		[SerializeField] private float m_Height = 2f;
		[SerializeField] internal int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		internal override Bounds LocalBounds
		{
			get
			{
				Vector3 size = Vector3.one * (m_Radius * 2f);
				size[m_Direction] = Math.Max(m_Height, m_Radius * 2f);
				return new Bounds(m_Center, size);
			}
		}
	}

	public class Rigidbody : Component
	{
		[SerializeField] internal float m_Mass = 1f;

		public Vector3 velocity { get; set; }

		/// Changes the velocity as one physics step of this force would; nothing moves the body afterwards.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / m_Mass); break;
				case ForceMode.Impulse: velocity += force / m_Mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
				default: velocity += force * Time.fixedDeltaTime; break;
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		/// The nearest enabled collider, on an active object in the mask, whose bounds grown by radius the ray enters.
		private static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction triggers, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			bool hitTriggers = triggers != QueryTriggerInteraction.Ignore;
			bool found = false;
			foreach (GameObject go in GameObject.liveObjects)
			{
				if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Collider c in go.GetComponents<Collider>())
				{
					RaycastHit hit;
					if (c.enabled && (hitTriggers || !c.isTrigger) && CastAgainst(c, ray, radius, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance))
					{
						hitInfo = hit;
						found = true;
					}
				}
			}
			return found;
		}

		/// Slab test of the ray against the collider's world bounds grown by radius.
		private static bool CastAgainst(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			Bounds b = c.bounds;
			Vector3 min = b.min - Vector3.one * radius, max = b.max + Vector3.one * radius;
			float near = 0f, far = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < min[i] || o > max[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far)
				{
					return false;
				}
			}
			hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near, collider = c };
			return true;
		}
	}

	public class Collider2D : Component
	{
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public float distance { get; set; }
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D
	{
		/// No 2D colliders exist in the stand-in, so a 2D ray hits nothing.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -5)
		{
			return default(RaycastHit2D);
		}
	}
}
