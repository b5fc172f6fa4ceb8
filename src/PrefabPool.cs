using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Reuses battle prefabs by asset name. Spawn takes an idle instance or makes a new one;
	/// Reclaim hides an instance under the pool for the next Spawn. Objects the pool did not make
	/// are destroyed on Reclaim.
	/// </summary>
	public class PrefabPool : MonoBehaviour
	{
		private Dictionary<string, Queue<GameObject>> idle = new Dictionary<string, Queue<GameObject>>();
		private Dictionary<GameObject, string> names = new Dictionary<GameObject, string>();

		/// <summary>
		/// Makes size more idle instances of the asset, so each call adds to what earlier calls
		/// made.
		/// </summary>
		public void SetupPool(string assetName, int size)
		{
			for (int i = 0; i < size; i++)
			{
				GameObject obj = Create(assetName);
				if (obj == null)
				{
					return;
				}
				Park(obj);
			}
		}

		public GameObject Spawn(string assetName)
		{
			return Spawn(assetName, Vector3.zero, Quaternion.identity);
		}

		public GameObject Spawn(string assetName, Vector3 position)
		{
			return Spawn(assetName, position, Quaternion.identity);
		}

		/// <summary>
		/// Null when the asset is not loaded.
		/// </summary>
		public GameObject Spawn(string assetName, Vector3 position, Quaternion rotation)
		{
			GameObject obj = null;
			Queue<GameObject> queue;
			if (idle.TryGetValue(assetName, out queue))
			{
				// Instances destroyed from outside while idle are skipped.
				while (obj == null && queue.Count > 0)
				{
					obj = queue.Dequeue();
				}
			}
			if (obj == null)
			{
				obj = Create(assetName);
				if (obj == null)
				{
					return null;
				}
			}

			obj.transform.SetParent(null, false);
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive(true);
			return obj;
		}

		public void Reclaim(GameObject obj)
		{
			if (obj == null)
			{
				return;
			}
			if (!names.ContainsKey(obj))
			{
				Destroy(obj);
				return;
			}
			// An instance already idle is not queued twice.
			if (obj.transform.parent == transform && !obj.activeSelf)
			{
				return;
			}
			Park(obj);
		}

		private GameObject Create(string assetName)
		{
			GameObject prefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(assetName);
			if (prefab == null)
			{
				Debug.LogWarning("Prefab pool: no asset " + assetName);
				return null;
			}
			GameObject obj = Instantiate(prefab);
			names[obj] = assetName;
			return obj;
		}

		private void Park(GameObject obj)
		{
			obj.SetActive(false);
			obj.transform.SetParent(transform, false);

			Queue<GameObject> queue;
			string assetName = names[obj];
			if (!idle.TryGetValue(assetName, out queue))
			{
				queue = new Queue<GameObject>();
				idle[assetName] = queue;
			}
			queue.Enqueue(obj);
		}
	}
}
