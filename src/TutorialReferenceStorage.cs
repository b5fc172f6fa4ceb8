using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Makes its object findable by tutorial steps under an id while the object lives. Steps may
	/// also store objects of their own in the shared storage.
	/// </summary>
	public class TutorialReferenceStorage : MonoBehaviour
	{
		public static Dictionary<string, GameObject> storage = new Dictionary<string, GameObject>();

		public string id;

		private void Awake()
		{
			storage[id] = gameObject;
		}

		private void OnDestroy()
		{
			GameObject stored;
			if (storage.TryGetValue(id, out stored) && stored == gameObject)
			{
				storage.Remove(id);
			}
		}
	}
}
