/*
 * Hero preview on the outfit screen that feeds animation and gear data from the meta player's live
 * active gear and customization. It always faces down, stands, is untinted and fully opaque, and
 * always prewarms. Start sets up the animation handler and Update advances it each frame.
 * UpdateHero resets the gear handler and restarts the animation, and OutfitUI calls it after
 * changing the active gear. FlashHero tweens one slot's color mask from a given color back to the
 * saved customization color and tracks those tweens per slot and mask.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class OutfitViewHero : MonoBehaviour, IAnimatedObject, IGearDataSource
    {
        public GearConfig dragging;

        private HeroGearHandler _heroGearHandler;
        private CharacterAnimationHandler animHandler;

        // tangled dictionary, but a shorthand for a list of running tweens per mask
        private Dictionary<Tuple<GearType, MaskType>, List<Tween>> runningTweens = new Dictionary<Tuple<GearType, MaskType>, List<Tween>>();

        string IAnimatedObject.GetAnimationOverride()
        {
            return "Idle_Outfit";
        }

        /// <summary>
        /// Returns the live list, so changes OutfitUI makes to the active gear show here after the
        /// next UpdateHero.
        /// </summary>
        public List<GearConfig> GetGearConfig()
        {
            return ClientMetaGame.MetaPlayer.ActiveGear;
        }

        public List<AvatarPieceConfig> GetAvatarCustomization ()
        {
            return ClientMetaGame.MetaPlayer.AvatarCustomization;
        }

        public ItemId GetAvatarPieceColor(GearType forType)
        {
            return ClientMetaGame.MetaPlayer.GetAvatarPieceColorCustomization(forType);
        }

        public Color GetSkinColor()
        {
            return ClientMetaGame.MetaPlayer.skinColor;
        }

        public Gender GetGender ()
        {
            return ClientMetaGame.MetaPlayer.gender;
        }

        public Direction GetDirection()
        {
            return Direction.Down;
        }

        public Unit.State GetState()
        {
            return Unit.State.Standing;
        }

        public void OnAnimationTrigger(string animation, string trigger, string customData)
        {
            
        }

        public bool ShouldPrewarm()
        {
            return true;
        }

        public GearCustomizationData GetGearCustomization(string gearId)
        {
            return ClientMetaGame.MetaPlayer.GetGearCustomizationData(gearId);
        }

        public void OnAnimationEnd(string animation)
        {
            
        }

        public void OnAnimationStart(string animation)
        {
            
        }

        public float GetTimeScale()
        {
            return 1;
        }

        public Color GetTint()
        {
            return Color.white;
        }

        public Color GetHitColor()
        {
            return Color.clear;
        }

        public float GetAlpha()
        {
            return 1;
        }

        public Card GetCard()
        {
            return null;
        }

        public void PlaySound(string eventName)
        {
            DragonFireSound.PlaySoundEvent(this, eventName);
        }

        /// <summary>
        /// Fetched from this object once, on first use, and cached.
        /// </summary>
        private HeroGearHandler heroGearHandler
        {
            get
            {
                if (_heroGearHandler == null)
                {
                    _heroGearHandler = GetComponent<HeroGearHandler>();
                }
                return _heroGearHandler;
            }
        }

        private void Start()
        {
            animHandler = GetComponent<CharacterAnimationHandler>();
            animHandler.Setup();
        }

        private void Update()
        {
            animHandler.UpdateAnimation();
        }

        /// <summary>
        /// keepTime is passed through so the restarted animation can keep its current time.
        /// </summary>
        public void UpdateHero(bool keepTime)
        {
            heroGearHandler.Reset();
            animHandler.RequestAnimationRestart(keepTime);
        }

        // tints the gear on the specified slot in from the specified mask color
        // to the target mask color, i suggest you hot switch the whole thing
        // after a delay, since the hero gear handler toys with a few materials
        // via, guess what, HeroGearHandler.Reset()
        public void FlashHero(GearType slot, MaskType mask, Color fromColor)
        {
            // Uses the first worn gear in the slot. Earlier tweens for this slot and mask are
            // killed without completing, and their OnKill callbacks snap the material to their
            // target color. Each cached material is then set to fromColor and tweened over 1 s to
            // the saved color. MaskA uses ColorAProperty and colorA; any other mask uses
            // ColorBProperty and colorB.
            var key = new Tuple<GearType, MaskType> (slot, mask);
            GearConfig gearConfig = GetGearConfig().FirstOrDefault(g => g.slot == slot);
            GearCustomizationData colorData = GetGearCustomization(gearConfig.nameKey);

            if (runningTweens.ContainsKey (key))
            {
                runningTweens [key].ForEach (t => t.Kill (false));
                runningTweens [key].Clear ();
            }

            int colorProperty = (mask == MaskType.MaskA) ? GearCustomizer.ColorAProperty : GearCustomizer.ColorBProperty;
            var targetColor = (mask == MaskType.MaskA) ? colorData.colorA : colorData.colorB;

            foreach (var material in heroGearHandler.GetCachedMaterials (slot))
            {
                // Local copy captured by the tween getter, setter and OnKill lambdas.
                var mat = material;
                mat.SetColor(colorProperty, fromColor);
                if (!runningTweens.ContainsKey (key))
                {
                    runningTweens [key] = new List<Tween> ();
                }
                // Killing the tween snaps the material straight to the target color.
                runningTweens[key].Add (DOTween.To(() => mat.GetColor(colorProperty), c => mat.SetColor(colorProperty, c), targetColor, 1f).OnKill(() => { mat.SetColor(colorProperty, targetColor); }));
            }
        }

        public void OnAnimationComplete(string animation)
        {
            
        }
    }
}
