using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Like SingletonMonoBehaviour, but the first use of Instance with none awake creates a
	/// GameObject named after the type and adds the component to it.
	/// </summary>
	public class OnDemandSingletonMonoBehaviour<T> : MonoBehaviour where T : OnDemandSingletonMonoBehaviour<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					// Awake runs inside AddComponent and sets the instance.
					T created = new GameObject(typeof(T).Name).AddComponent<T>();
					if (instance == null)
					{
						instance = created;
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// False keeps the object, and so the instance, across scene loads.
		/// </summary>
		protected virtual bool DestroyOnLoad
		{
			get { return true; }
		}

		protected virtual void Awake()
		{
			if (instance != null && instance != this)
			{
				Destroy(gameObject);
				return;
			}
			instance = (T)this;
			if (!DestroyOnLoad)
			{
				DontDestroyOnLoad(gameObject);
			}
			OnAwake();
		}

		protected virtual void OnAwake()
		{
		}

		protected virtual void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		protected virtual void OnApplicationQuit()
		{
		}
	}
}
