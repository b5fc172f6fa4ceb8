/*
 * Renders the hero into a sprite and broadcasts it as "CharacterScreenShotCaptured". Capture runs
 * once on Start and again whenever an outfit or gear customization message arrives. Before each
 * shot, Capture resets the gear materials and skin color, restarts the animation and forces one
 * animation step. It then measures the hero's mesh bounds and captures a 256 frame from
 * screenShotCamera. The three component properties look up their component on hero lazily and
 * cache it.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class RenderHeroToImage : MonoBehaviour
    {
        public GameObject hero;
        public Camera screenShotCamera;

        private SkeletonAnimation _skeletonAnimation;
        private HeroGearHandler _gearHandler;
        private CharacterAnimationHandler _animationHandler;

        /// <summary>
        /// Searches hero's children and caches the result. While nothing is found, each access
        /// repeats the search and returns null.
        /// </summary>
        private SkeletonAnimation skeletonAnimation
        {
            get
            {
                if (_skeletonAnimation == null)
                {
                    _skeletonAnimation = hero.GetComponentInChildren<SkeletonAnimation>();
                }
                return _skeletonAnimation;
            }
        }
        private HeroGearHandler gearHandler
        {
            get
            {
                if (_gearHandler == null)
                {
                    // Looks only on hero itself, not in its children. The same applies to
                    // animationHandler.
                    _gearHandler = hero.GetComponent<HeroGearHandler>();
                }
                return _gearHandler;
            }
        }
        private CharacterAnimationHandler animationHandler
        {
            get
            {
                if (_animationHandler == null)
                {
                    _animationHandler = hero.GetComponent<CharacterAnimationHandler>();
                }
                return _animationHandler;
            }
        }

        private Bounds meshBounds;
        private Sprite sprite;

        private void Start()
        {
            Capture();
            // Listeners are added after the first capture, and both are removed in OnDestroy so
            // that no callback reaches a destroyed object.
            Messenger.AddListener("OutfitScreenGearChanged", OnOutfitScreenGearChanged);
            Messenger<ItemId>.AddListener("GearCustomizationChanged", OnGearCustomized);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener("OutfitScreenGearChanged", OnOutfitScreenGearChanged);
            Messenger<ItemId>.RemoveListener("GearCustomizationChanged", OnGearCustomized);
        }

        /// <summary>
        /// The item id is ignored. Any customization triggers a full recapture.
        /// </summary>
        private void OnGearCustomized(ItemId arg1)
        {
            Capture();
        }

        private void OnOutfitScreenGearChanged()
        {
            Capture();
        }

        /// <summary>
        /// Captures an image from camera.
        /// </summary>
        public void Capture()
        {
            // Make sure we reset the surface materials to the hero material, because they are not updated when the armor is changed.
            gearHandler.Reset();

            // Skin color is applied again after the gear reset.
            animationHandler.SetSkinColor();

            // Restart animations
            animationHandler.RequestAnimationRestart(true);

            // Call the function once to set the desired animation
            animationHandler.UpdateAnimation();

            // Take captured frame
            if (skeletonAnimation != null)
            {
                // Calls Update and then LateUpdate directly, so the animation chosen above is
                // applied now rather than on the next engine frame, before the bounds are
                // measured.
                skeletonAnimation.Update();
                skeletonAnimation.LateUpdate();
                meshBounds = MeshUtils.GetMeshBounds(skeletonAnimation.gameObject);
            }
            else
            {
                // Without that component, the bounds of the whole hero object are used.
                meshBounds = MeshUtils.GetMeshBounds(hero);
            }


            // The bounds frame the shot; 256 is passed along with the camera.
            sprite = RenderUtils.CaptureFrame(screenShotCamera, 256, meshBounds);
            Messenger<Sprite>.Broadcast("CharacterScreenShotCaptured", sprite);
        }
    }
}
