/*
 * Hero preview for the pre-battle screen whose gear comes from its own activeGear list, not the
 * meta player's active gear. Avatar pieces, their colors, skin color, gender and gear
 * customization still come from the meta player. It always faces down, stands, is untinted and
 * fully opaque, and always prewarms. Start sets up the animation and makes sure the gear list
 * exists, Update advances the animation, and UpdateHero resets gear and restarts the animation
 * after activeGear changes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PrebattleHero : MonoBehaviour, IAnimatedObject, IGearDataSource
    {
        /// <summary>
        /// Set from outside; Start replaces a null list with an empty one so GetGearConfig never
        /// returns null after Start.
        /// </summary>
        public List<GearConfig> activeGear;
        public GearConfig dragging;

        CharacterAnimationHandler _animHandler;

        string IAnimatedObject.GetAnimationOverride()
        {
            return "Idle_Outfit";
        }

        public List<GearConfig> GetGearConfig()
        {
            return this.activeGear;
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
        /// Found on this object once, on first access, and cached; it is also readable by other
        /// code.
        /// </summary>
        public CharacterAnimationHandler animHandler
        {
            get
            {
                if (_animHandler == null)
                {
                    _animHandler = GetComponent<CharacterAnimationHandler>();
                }
                return _animHandler;
            }
        }
        private void Start()
        {
            this.animHandler.Setup();

            if (this.activeGear == null)
            {
                this.activeGear = new List<GearConfig>();
            }
        }

        private void Update()
        {
            this.animHandler.UpdateAnimation();
        }

        /// <summary>
        /// Looks up HeroGearHandler on every call, then restarts the animation, passing keepTime
        /// through.
        /// </summary>
        public void UpdateHero(bool keepTime)
        {
            GetComponent<HeroGearHandler>().Reset();
            this.animHandler.RequestAnimationRestart(keepTime);
        }

        public void OnAnimationComplete(string animation)
        {

        }
    }
}
