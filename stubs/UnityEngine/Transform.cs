// Stand-in for the engine's Transform: a real hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentValue;
		internal Vector3 localPositionValue;
		internal Quaternion localRotationValue = Quaternion.identity;
		internal Vector3 localScaleValue = Vector3.one;

		public bool hasChanged { get; set; }

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; hasChanged = true; } }

		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; hasChanged = true; } }

		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; hasChanged = true; } }

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }

		public Transform root { get { Transform t = this; while (t.parentValue != null) { t = t.parentValue; } return t; } }

		public int childCount { get { return children.Count; } }

		public Vector3 position
		{
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale { get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Matrix4x4 localToWorldMatrix { get { Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue); return parentValue == null ? local : parentValue.localToWorldMatrix * local; } }

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 result = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
			return parentValue == null ? result : parentValue.TransformPoint(result);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentValue == null ? p : parentValue.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotationValue) * (local - localPositionValue), localScaleValue);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			return TransformPoint(vector) - TransformPoint(Vector3.zero);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			return InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero);
		}

		private static Vector3 Divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis);
			rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || p == parentValue)
			{
				return;
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (parentValue != null)
			{
				parentValue.children.Remove(this);
			}
			else
			{
				gameObject.sceneValue = p != null ? p.root.gameObject.sceneValue : gameObject.sceneValue;
			}
			parentValue = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			else if (gameObject.isLive)
			{
				gameObject.sceneValue = SceneManagement.SceneManager.GetActiveScene();
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				localScale = p == null ? worldScale : Divide(worldScale, p.lossyScale);
			}
			hasChanged = true;
			if (gameObject.isLive)
			{
				bool isActive = gameObject.activeInHierarchy;
				if (isActive && !wasActive)
				{
					PlayerLoop.Activate(gameObject);
				}
				else if (wasActive && !isActive)
				{
					PlayerLoop.Deactivate(gameObject);
				}
			}
			OnParentChanged();
		}

		internal virtual void OnParentChanged()
		{
		}

		public Transform GetChild(int index)
		{
			// A bad index throws List's ArgumentOutOfRangeException here; Unity throws a
			// UnityException instead.
			return children[index];
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (t == null)
				{
					return null;
				}
				t = part.Length == 0 ? t : t.children.Find(c => c.name == part);
			}
			return t;
		}

		[Obsolete]
		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentValue)
			{
				if (t == p)
				{
					return true;
				}
			}
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform child in children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public int GetSiblingIndex()
		{
			// A root always gives 0 here; Unity gives its place among the scene's root objects.
			return parentValue == null ? 0 : parentValue.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// Root objects are left where they are; Unity reorders them among the scene's roots.
			if (parentValue == null)
			{
				return;
			}
			List<Transform> list = parentValue.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		internal virtual Transform BecomeRectTransform()
		{
			RectTransform rt = new RectTransform();
			rt.gameObjectValue = gameObject;
			rt.CopyFrom(this);
			gameObject.components[0] = rt;
			if (parentValue != null)
			{
				parentValue.children[parentValue.children.IndexOf(this)] = rt;
			}
			foreach (Transform child in children)
			{
				child.parentValue = rt;
			}
			isDestroyed = true;
			return rt;
		}

		internal void CopyFrom(Transform other)
		{
			parentValue = other.parentValue;
			children.AddRange(other.children);
			localPositionValue = other.localPositionValue;
			localRotationValue = other.localRotationValue;
			localScaleValue = other.localScaleValue;
		}

		internal void AttachClone(Transform p)
		{
			parentValue = p;
			p.children.Add(this);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !gameObject.activeInHierarchy)
			{
				return null;
			}
			Component c = gameObject.GetComponent(type);
			if (c != null)
			{
				return c;
			}
			foreach (Transform child in children)
			{
				c = child.GetComponentInChildren(type, includeInactive);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive))
			{
				result.Add((T)(object)c);
			}
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			Collect(type, includeInactive, result);
			return result.ToArray();
		}

		private void Collect(Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !gameObject.activeInHierarchy)
			{
				return;
			}
			result.AddRange(gameObject.GetComponents(type));
			foreach (Transform child in children)
			{
				child.Collect(type, includeInactive, result);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = this; t != null; t = t.parentValue)
			{
				if (t.gameObject.activeInHierarchy || t == this)
				{
					Component c = t.gameObject.GetComponent(typeof(T));
					if (c != null)
					{
						return (T)(object)c;
					}
				}
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			for (Transform t = this; t != null; t = t.parentValue)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					result.AddRange(t.gameObject.GetComponents<T>());
				}
			}
			return result.ToArray();
		}
	}
}
