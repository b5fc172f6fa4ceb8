/*
 * Drives the player's hero model in the level-up popup by supplying the animation and gear data
 * that CharacterAnimationHandler and the gear handler query through IAnimatedObject and
 * IGearDataSource. Gear and avatar pieces come from metaPlayer, which falls back to the client
 * player in Awake. The rendering values are fixed: facing down, full alpha, white tint and normal
 * time scale. The popup changes the pose through SetOverridenAnimation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class NewKidLevelUpHero : MonoBehaviour, IAnimatedObject, IGearDataSource
    {
        public MetaPlayer metaPlayer;
        public Unit.State overridenState;
        /// <summary>
        /// Returned as the animation override; starts as the idle level-up pose.
        /// </summary>
        public string overridenAnimation = "Idle_LevelUp";

        /// <summary>
        /// Fetched in Awake, set up in Start and advanced each frame in Update, so this object
        /// needs a CharacterAnimationHandler component.
        /// </summary>
        CharacterAnimationHandler animHandler;

        string IAnimatedObject.GetAnimationOverride()
        {
            return overridenAnimation;
        }

        public List<GearConfig> GetGearConfig()
        {
            return metaPlayer.ActiveGear;
        }

        public List<AvatarPieceConfig> GetAvatarCustomization()
        {
            return metaPlayer.AvatarCustomization;
        }

        public ItemId GetAvatarPieceColor(GearType forType)
        {
            return metaPlayer.GetAvatarPieceColorCustomization(forType);
        }

        /// <summary>
        /// Skin colour and gender always come from ClientMetaGame.MetaPlayer, even when a different
        /// metaPlayer is assigned.
        /// </summary>
        public Color GetSkinColor()
        {
            return ClientMetaGame.MetaPlayer.skinColor;
        }

        public Gender GetGender()
        {
            return ClientMetaGame.MetaPlayer.gender;
        }

        public Direction GetDirection()
        {
            return Direction.Down;
        }

        public Unit.State GetState()
        {
            return overridenState;
        }

        public void OnAnimationTrigger(string animation, string trigger, string customData)
        {
        }

        public void OnAnimationStart(string animation)
        {
        }

        /// <summary>
        /// Always true, so the model is always prewarmed.
        /// </summary>
        public bool ShouldPrewarm()
        {
            return true;
        }

        public GearCustomizationData GetGearCustomization(string gearId)
        {
            return metaPlayer.GetGearCustomizationData(gearId);
        }

        public void OnAnimationEnd(string animation)
        {
        }

        public float GetTimeScale()
        {
            return 1f;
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
            return 1f;
        }

        /// <summary>
        /// Always null; the hero has no card behind it here.
        /// </summary>
        public Card GetCard()
        {
            return null;
        }

        public void PlaySound(string eventName)
        {
            DragonFireSound.PlaySoundEvent(this, eventName);
        }

        void Awake()
        {
            animHandler = GetComponent<CharacterAnimationHandler>();

            // An inspector-assigned player takes precedence; otherwise the client's own player is
            // used.
            if (metaPlayer == null)
            {
                metaPlayer = ClientMetaGame.MetaPlayer;
            }
        }

        void Start()
        {
            animHandler.Setup();
        }

        void Update()
        {
            animHandler.UpdateAnimation();
        }

        /// <summary>
        /// Resets the gear handler first, so the animation restart picks up the refreshed gear.
        /// </summary>
        public void UpdateHero()
        {
            GetComponent<HeroGearHandler>().Reset();
            animHandler.RequestAnimationRestart(false);
        }

        /// <summary>
        /// Stores both values before requesting a restart, so the handler reads the new state and
        /// override together.
        /// </summary>
        public void SetOverridenAnimation(Unit.State state, string animation)
        {
            overridenState = state;
            overridenAnimation = animation;
            animHandler.RequestAnimationRestart(false);
        }


        #region IAnimatedObject

        public void OnAnimationComplete(string animation)
        {
        }

        #endregion
    }
}
