using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// The village's feature buildings on the map, each shown open or locked, and the callouts
		/// that pop up over them on the map's canvas once they are open, and the free pack's sign. A
		/// tap reaches a building through its collider; the map takes it only while the building is
		/// shown open.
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
			BuildFreePackSign(village);
			return tooltips;
		}

		/// <summary>
		/// The free pack's sign beside the shop: its countdown, the flap with the pack on its top
		/// face, and the coming-soon board shown while the shop is locked.
		/// </summary>
		private static void BuildFreePackSign(GameObject village)
		{
			GameObject go = new GameObject("FreePackSign");
			go.transform.SetParent(village.transform, false);
			go.transform.localPosition = new Vector3(5f, 0f, 10f);
			FreePack3DHandler sign = go.AddComponent<FreePack3DHandler>();
			sign.signCanvas = Child<Canvas>(go, "SignCanvas");
			sign.textTimer = Child<DragonFireText>(sign.signCanvas.gameObject, "FreePackSignTimer").gameObject.AddComponent<TextTimer>();
			sign.flap = new GameObject("Flap").transform;
			sign.flap.SetParent(go.transform, false);
			sign.flapTopCanvas = Child<Canvas>(go, "FlapTopCanvas");
			sign.flapBottomCanvas = Child<Canvas>(go, "FlapBottomCanvas");
			sign.packPunchRoot = (RectTransform)Picture(sign.flapTopCanvas.gameObject, "FreePackIcon").transform;
			sign.ComingSoonCanvas = Child<Canvas>(go, "ComingSoonCanvas");
		}

		/// <summary>
		/// The map's free pack button: the time until the next free pack, or the packs waiting (a
		/// picture for one or two), claimed by a touch.
		/// </summary>
		private static GameObject BuildFreePackButton(GameObject canvas)
		{
			GameObject go = Child(canvas, "FreePackButton");
			go.AddComponent<Image>();
			FreePackUIHandler freePack = go.AddComponent<FreePackUIHandler>();
			go.AddComponent<Button>().onClick.AddListener(freePack.OnClick);
			freePack.timerView = Child(go, "FreePackTimerView");
			freePack.textTimer = Child<DragonFireText>(freePack.timerView, "FreePackTimer").gameObject.AddComponent<TextTimer>();
			freePack.freePacksView = Child(go, "FreePacksView");
			freePack.packSlot = Child<Image>(freePack.freePacksView, "FreePackSlot");
			freePack.packImages = new[] { Resources.Load<Sprite>("FreePack1"), Resources.Load<Sprite>("FreePack2") };
			return go;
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
