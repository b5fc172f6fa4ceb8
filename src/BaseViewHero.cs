/*
 * Presents the player's hero as a static preview figure for the character animation handler on the
 * same object. It answers that handler's queries with the player's gear, avatar pieces, skin
 * colour and gender, plus a fixed standing, downward-facing pose. Awake caches the handler and
 * picks a player, Start sets the handler up and subscribes to outfit-change messages, and Update
 * advances the animation every frame. Each outfit change rebuilds the gear, reapplies skin colour
 * and restarts the animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class BaseViewHero : MonoBehaviour, IAnimatedObject, IGearDataSource
	{
		public MetaPlayer metaPlayer;

		private CharacterAnimationHandler animHandler;

		/// <summary>
		/// Answers every query with the same outfit idle animation name.
		/// </summary>
		string IAnimatedObject.GetAnimationOverride()
		{
			return "Idle_Outfit";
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

		public Color GetSkinColor()
		{
			return metaPlayer.skinColor;
		}

		public Gender GetGender()
		{
			return metaPlayer.gender;
		}

		public Direction GetDirection()
		{
			return Direction.Down;
		}

		public Unit.State GetState()
		{
			return Unit.State.Standing;
		}

		/// <summary>
		/// Animation trigger, start, end and complete notifications are accepted and ignored.
		/// </summary>
		public void OnAnimationTrigger(string animation, string trigger, string customData) { }

		public bool ShouldPrewarm() { return true; }

		public GearCustomizationData GetGearCustomization(string gearId)
		{
			return metaPlayer.GetGearCustomizationData(gearId);
		}

		public void OnAnimationEnd(string animation) { }
		public void OnAnimationStart(string animation) { }
		public float GetTimeScale() { return 0; }

		public Color GetTint() { return Color.white; }
		public Color GetHitColor() { return Color.clear; }

		public float GetAlpha() { return 1; }

		public Card GetCard()
		{
			return null;
		}

		public void PlaySound(string eventName)
		{			
			DragonFireSound.PlaySoundEvent(this, eventName);
		}

		private void Awake()
		{
			animHandler = GetComponent<CharacterAnimationHandler>();
			// A player assigned in the inspector is kept; only an unset field takes the client's
			// current player, before Start or any query reads it.
			if (metaPlayer == null)
			{
				metaPlayer = ClientMetaGame.MetaPlayer;
			}
		}

		private void Start()
		{
			Messenger.AddListener("OutfitScreenGearChanged", OnOutfitScreenGearChanged);
			animHandler.Setup();
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener("OutfitScreenGearChanged", OnOutfitScreenGearChanged);
		}

		private void OnOutfitScreenGearChanged()
		{
			// re-setup gear handler
			GetComponent<HeroGearHandler>().Reset();
			animHandler.SetSkinColor();
			animHandler.RequestAnimationRestart(true);
		}

		private void Update()
		{
			animHandler.UpdateAnimation();
		}

        public void OnAnimationComplete(string animation) { }

    }
}
