using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A village building on the map. While shown unlocked, a tap on it is handed to the map.
	/// </summary>
	public class Building : PassEventsBehaviour
	{
		/// <summary>
		/// The building's name key in the building configs, e.g. "DeckBuilder".
		/// </summary>
		public string buildingNameKey;

		public GameObject[] unlockedObjects = new GameObject[0];
		public GameObject[] lockedObjects = new GameObject[0];

		private bool shown;

		public bool IsUnlocked()
		{
			BuildingData data = ClientMetaGame.MetaPlayer.FindBuildingByNameKey(buildingNameKey);
			return data != null && data.unlocked;
		}

		/// <summary>
		/// Shows the building as unlocked (true) or locked (false).
		/// </summary>
		public void Show(bool unlocked)
		{
			shown = unlocked;
			foreach (GameObject obj in unlockedObjects)
			{
				obj.SetActive(unlocked);
			}
			foreach (GameObject obj in lockedObjects)
			{
				obj.SetActive(!unlocked);
			}
		}

		public override void OnClicked()
		{
			base.OnClicked();
			if (shown)
			{
				SingletonMonoBehaviour<MapManager>.Instance.OnBuildingClicked(this);
			}
		}
	}
}
