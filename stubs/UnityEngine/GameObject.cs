// Stand-in for the engine's GameObject: components, activation with the MonoBehaviour lifecycle, tags, layers, scenes and lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> liveObjects = new List<GameObject>();
		internal static int assetDepth;

		internal readonly List<Component> components = new List<Component>();
		private bool activeSelfValue = true;
		internal bool isAsset;
		internal Scene sceneValue;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = assetDepth > 0;
			AddComponentInternal(typeof(Transform), false);
			if (!isAsset)
			{
				sceneValue = SceneManager.sceneForNewObjects;
				liveObjects.Add(this);
			}
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any value is kept here; the engine accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		public bool isStatic { get; set; }

		public Scene scene { get { return transform.root.gameObject.sceneValue; } }

		public bool activeSelf { get { return activeSelfValue; } }

		[Obsolete]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public bool activeInHierarchy
		{
			get
			{
				if (isDestroyed || !activeSelfValue)
				{
					return false;
				}
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		internal bool isLive { get { return !isAsset && !isDestroyed && !transform.root.gameObject.isAsset; } }

		public void SetActive(bool value)
		{
			if (value == activeSelfValue || isDestroyed)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive && isLive)
			{
				if (isActive)
				{
					PlayerLoop.Activate(this);
				}
				else
				{
					PlayerLoop.Deactivate(this);
				}
			}
		}

		internal void MoveToScene(Scene target)
		{
			if (transform.parent != null)
			{
				transform.SetParent(null, true);
			}
			sceneValue = target;
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return AddComponentInternal(componentType, true);
		}

		internal Component AddComponentInternal(Type componentType, bool lifecycle)
		{
			foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)attr;
				foreach (Type required in new[] { rc.m_Type0, rc.m_Type1 })
				{
					if (required != null && GetComponent(required) == null)
					{
						AddComponent(required);
					}
				}
			}
			if (componentType == typeof(RectTransform) && components.Count > 0 && !(components[0] is RectTransform))
			{
				return ((Transform)components[0]).BecomeRectTransform();
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			ObjectCloner.InitSerializedFields(c);
			c.gameObjectValue = this;
			components.Add(c);
			if (lifecycle && isLive && activeInHierarchy && !PlayerLoop.deferLifecycle)
			{
				PlayerLoop.Awaken(c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.isDestroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.isDestroyed);
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => c is T && !c.isDestroyed).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c) && !c.isDestroyed).ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public T GetComponentInChildren<T>()
		{
			return transform.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return transform.GetComponentInChildren<T>(includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return transform.GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return transform.GetComponentInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return transform.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return transform.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			transform.GetComponentsInChildren(includeInactive, result);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return transform.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return transform.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>()
		{
			return transform.GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return transform.GetComponentsInParent<T>(includeInactive);
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInParent<T>(includeInactive));
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.isDestroyed)
				{
					received |= PlayerLoop.InvokeMessage(mb, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// Options are ignored here, so a missing receiver is never reported; the engine logs an
		/// error under RequireReceiver.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		/// <summary>
		/// Every object, this one included, gets DontRequireReceiver here, so options has no effect
		/// and nothing is reported.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal override void DestroyNow()
		{
			if (isDestroyed || isDestroying)
			{
				return;
			}
			if (isLive && activeInHierarchy)
			{
				PlayerLoop.Deactivate(this);
			}
			// As in the engine, every object of the hierarchy stays alive until all its OnDestroy calls have run.
			EndLifecycle();
			MarkDestroyed();
		}

		private void EndLifecycle()
		{
			isDestroying = true;
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.EndLifecycle();
			}
			foreach (Component c in components.ToArray())
			{
				PlayerLoop.EndLifecycle(c);
			}
		}

		private void MarkDestroyed()
		{
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.MarkDestroyed();
			}
			foreach (Component c in components.ToArray())
			{
				if (!(c is Transform))
				{
					PlayerLoop.DestroyComponent(c);
				}
			}
			if (transform.parent != null)
			{
				transform.parent.children.Remove(transform);
			}
			transform.isDestroyed = true;
			isDestroyed = true;
			liveObjects.Remove(this);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in liveObjects.ToArray())
				{
					if (root.transform.parent == null && root.name == parts[0] && root.activeInHierarchy)
					{
						Transform t = root.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy)
						{
							return t.gameObject;
						}
					}
				}
				return null;
			}
			return liveObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>
		/// Any tag is accepted here; the engine throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return liveObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return liveObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		/// <summary>
		/// Gives only a named object with a Transform here; the engine also adds a mesh filter,
		/// mesh renderer and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			return go;
		}
	}
}
