using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One of the two heroes of the avatar maker. Its gender is fixed by Init; everything else it
	/// shows is what the avatar maker currently holds for that gender.
	/// </summary>
	public class AvatarCustomizationHero : MonoBehaviour, IAnimatedObject, IGearDataSource
	{
		/// <summary>
		/// Male until Init is called.
		/// </summary>
		private Gender gender = Gender.Male;
		private CharacterAnimationHandler _animHandler;

		private CharacterAnimationHandler animHandler
		{
			get
			{
				// GetComponent returns null while no handler is attached, so the lookup is retried
				// on each access until one is found.
				if (_animHandler == null)
				{
					_animHandler = GetComponent<CharacterAnimationHandler>();
				}
				return _animHandler;
			}
		}

		private AvatarMakerMenuState avatarMaker
		{
			get { return AvatarMakerMenuState.instance; }
		}

		public void Init(bool female)
		{
			gender = female ? Gender.Female : Gender.Male;
		}

		public void UpdateHero()
		{
			// The animation restart comes last, so it runs with the gear and skin colour just set.
			GetComponent<HeroGearHandler>().Reset();
			animHandler.SetSkinColor();
			animHandler.RequestAnimationRestart(true);
		}

		string IAnimatedObject.GetAnimationOverride()
		{
			return "Idle_Outfit";
		}

		public List<GearConfig> GetGearConfig()
		{
			return avatarMaker.GetGearConfig(gender);
		}

		public List<AvatarPieceConfig> GetAvatarCustomization()
		{
			return avatarMaker.GetAvatarCustomization(gender);
		}

		public ItemId GetAvatarPieceColor(GearType forType)
		{
			return avatarMaker.GetAvatarPieceColorCustomization(gender, forType);
		}

		public Color GetSkinColor()
		{
			return avatarMaker.GetSkinColor(gender);
		}

		public Gender GetGender()
		{
			return gender;
		}

		public Direction GetDirection()
		{
			// Only the direction falls back when no avatar maker exists; it is then Down.
			return avatarMaker != null ? avatarMaker.heroDirection : Direction.Down;
		}

		public Unit.State GetState()
		{
			return Unit.State.Standing;
		}

		public GearCustomizationData GetGearCustomization(string gearId)
		{
			// This comes from the player's saved data, not from the avatar maker, so it is the
			// same for both genders.
			return ClientMetaGame.MetaPlayer.GetGearCustomizationData(gearId);
		}

		public void OnAnimationTrigger(string animation, string trigger, string customData) { }
		public void OnAnimationEnd(string animation) { }
		public void OnAnimationStart(string animation) { }
		public void OnAnimationComplete(string animation) { }
		public bool ShouldPrewarm() { return true; }
		public float GetTimeScale() { return 1; }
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

		private void Start()
		{
			animHandler.Setup();
		}

		private void Update()
		{
			animHandler.UpdateAnimation();
		}
	}
}
