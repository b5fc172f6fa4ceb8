using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A settings asset loaded from Resources under the type's name on first use; with no such
	/// asset a fresh instance with the field defaults stands in.
	/// </summary>
	public class SingletonScriptableObject<T> : ScriptableObject where T : SingletonScriptableObject<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load<T>(typeof(T).Name);
					if (instance == null)
					{
						instance = CreateInstance<T>();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Does nothing itself: reaching it through Instance loads the asset, so callers use it to load
		/// the singleton at a chosen time instead of on first use.
		/// </summary>
		public void Init()
		{
		}
	}
}
