/*
 * Supplies a fixed idle outfit pose, standing and facing down, for a player's avatar on a card
 * view. Gear, avatar pieces, colors and gender come from the assigned MetaPlayer, and the other
 * animation queries return constants. Start fetches and sets up the CharacterAnimationHandler, and
 * Update advances it every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class CardViewHero : MonoBehaviour, IAnimatedObject, IGearDataSource
	{
		/// <summary>
		/// Must be assigned before any gear or avatar query, since each of those getters reads from
		/// it.
		/// </summary>
		public MetaPlayer metaPlayer;

		CharacterAnimationHandler animHandler;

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

		public void OnAnimationTrigger(string animation, string trigger, string customData) { }

		public bool ShouldPrewarm()
		{
			return true;
		}

		public GearCustomizationData GetGearCustomization(string gearId)
		{
			return metaPlayer.GetGearCustomizationData(gearId);
		}

		public void OnAnimationEnd(string animation) { }
		public void OnAnimationStart(string animation) { }

		public float GetTimeScale()
		{
			return 0;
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
		/// No card backs this view, so null is returned.
		/// </summary>
		public Card GetCard()
		{
			return null;
		}

		public void PlaySound(string eventName)
		{
			DragonFireSound.PlaySoundEvent(this, eventName);
		}

		void Start()
		{
			// Requires a CharacterAnimationHandler on the same object, because both Start and
			// Update use it.
			animHandler = GetComponent<CharacterAnimationHandler>();
			animHandler.Setup();
		}

		void Update()
		{
			animHandler.UpdateAnimation();
		}

		public void OnAnimationComplete(string animation)
		{
		}
	}
}
