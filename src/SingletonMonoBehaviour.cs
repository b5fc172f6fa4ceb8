using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A component placed in a scene that is reachable through Instance from its Awake until its
	/// OnDestroy. A second one that wakes while the first still lives removes its own object.
	/// Subclasses set themselves up in OnAwake; those that override Awake or OnDestroy call base.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
	{
		private static T instance;

		/// <summary>
		/// Null while no such component is awake.
		/// </summary>
		public static T Instance
		{
			get { return instance; }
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
	}
}
