/*
 * Keeps a tooltip anchored above a building on screen and reveals it with a "Pop" animator trigger
 * once that building is unlocked. Awake subscribes to the BuildingUnlocked message, and OnDestroy
 * removes that listener. Start sets the initial visibility from the building's unlock state and
 * caches the top of its collider bounds. Update turns a point above the building into viewport
 * coordinates every frame.
 */
using UnityEngine;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Tooltip that will show up when a feature building will be unlocked soon.
    /// </summary>
    public class BuildingTooltip : MonoBehaviour
    {
        /// <summary>
        /// The building that has to be unlocked to show this.
        /// </summary>
        public CoreBuilding building;

        private RectTransform cachedRectTranform;
        private Animator tooltipAnimator;
        private float buildingBoundHeight;

        void Awake()
        {
            tooltipAnimator = GetComponent<Animator>();
            cachedRectTranform = GetComponent<RectTransform>();
            Messenger<Building>.AddListener("BuildingUnlocked", OnBuildingUnlocked);
        }

        void Start()
        {
            Enable(building.IsUnlocked());
            // bounds.max.y is the world-space top of the first child box collider. Update places
            // the tooltip at 1.5 times this height.
            buildingBoundHeight = building.gameObject.GetComponentInChildren<BoxCollider>().bounds.max.y;
        }

        void Update()
        {
            if (cachedRectTranform == null)
                return;

            Vector3 buildingUpPos = building.transform.position;
            // Replaces the building's y with 1.5 times the collider top. For example, a top at 4
            // gives a point at height 6.
            buildingUpPos.y = buildingBoundHeight * 1.5f;
            Vector3 posInViewport = SingletonMonoBehaviour<MapCameraController>.Instance.cam.WorldToViewportPoint(buildingUpPos);
            // Viewport x and y run from 0 to 1, just like anchors. Setting both anchors to this
            // point therefore pins the tooltip there.
            cachedRectTranform.anchorMax = posInViewport;
            cachedRectTranform.anchorMin = posInViewport;
        }

        void OnBuildingUnlocked(Building building)
        {
            // Buildings are matched by name key, not by object reference.
            if (this.building.buildingNameKey == building.buildingNameKey)
            {
                Enable(true);
            }
        }

        void Enable(bool on)
        {
            gameObject.SetActive(on);
            if (on)
            {
                tooltipAnimator.SetTrigger("Pop");
            }
        }

        void OnDestroy()
        {
            Messenger<Building>.RemoveListener("BuildingUnlocked", OnBuildingUnlocked);
        }
    }
}
