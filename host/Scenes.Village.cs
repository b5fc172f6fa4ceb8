using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// The village's feature buildings on the map, each shown open or locked, and the callouts
		/// that pop up over them on the map's canvas once they are open. A tap reaches a building
		/// through its collider; the map takes it only while the building is shown open.
		/// </summary>
		private static GameObject BuildVillage(GameObject canvas)
		{
			GameObject village = new GameObject("Village");
			village.AddComponent<Village>();
			GameObject tooltips = Child(canvas, "BuildingTooltips");
			string[] keys = { "DeckBuilder", "DailyShop", "BoardGameStore" };
			for (int i = 0; i < keys.Length; i++)
			{
				GameObject go = new GameObject(keys[i] + "Button");
				go.transform.SetParent(village.transform, false);
				go.transform.localPosition = new Vector3(-20f + 20f * i, 0f, 10f);
				go.AddComponent<BoxCollider>();
				CoreBuilding building = go.AddComponent<CoreBuilding>();
				building.buildingNameKey = keys[i];
				building.unlockedObjects = new[] { BuildingModel(go, keys[i] + "Open") };
				building.lockedObjects = new[] { BuildingModel(go, keys[i] + "Locked") };

				BuildingTooltip tooltip = Child<BuildingTooltip>(tooltips, keys[i] + "Tooltip");
				tooltip.gameObject.AddComponent<Animator>();
				Picture(tooltip.gameObject, "Callout");
				tooltip.building = building;
			}
			return tooltips;
		}

		private static GameObject BuildingModel(GameObject building, string name)
		{
			GameObject model = new GameObject(name);
			model.transform.SetParent(building.transform, false);
			model.AddComponent<MeshRenderer>();
			return model;
		}
	}
}
