using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Like SingletonMonoBehaviour, but the first use of Instance with none awake creates a
	/// GameObject named after the type and adds the component to it.
	/// </summary>
	public class OnDemandSingletonMonoBehaviour<T> : SingletonMonoBehaviour<T> where T : OnDemandSingletonMonoBehaviour<T>
	{
		public static new T Instance
		{
			get
			{
				if (SingletonMonoBehaviour<T>.Instance == null)
				{
					// Awake runs inside AddComponent and sets the instance.
					new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return SingletonMonoBehaviour<T>.Instance;
			}
		}

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		protected virtual void OnApplicationQuit()
		{
		}
	}
}
