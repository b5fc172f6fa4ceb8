/*
 * CharSpawner instantiates prefabs taken from the asset cache. CharToolHero is a standalone hero
 * whose animation and gear interfaces return fixed defaults, while its gear list is edited
 * directly. Gear changes go through AddGear and RemoveGear, then UpdateHero resets the gear
 * handler and restarts the animation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[ExecuteInEditMode]
	public class CharSpawner : OnDemandSingletonMonoBehaviour<CharSpawner>
	{
		public void SpawnAsset( AssetConfig asset, out GameObject obj )
		{
			// obj stays null when the cache returns no prefab, so callers must check it.
			obj = null;

			GameObject prefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>( asset.Bundle, asset.Name, null );
			if ( prefab != null )
			{
				obj = Instantiate<GameObject>( prefab );
			}
		}
		public void SpawnVfx( string assetName, out GameObject obj )
		{
			obj = null;

			// Visual effects always come from the ingame_vfx bundle, looked up by asset name.
			GameObject prefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>( "ingame_vfx", assetName, null );
			if ( prefab != null )
			{
				obj = Instantiate<GameObject>( prefab );
			}
		}
	}
	
	public class CharToolHero : MonoBehaviour, IAnimatedObject, IGearDataSource
	{
		List<GearConfig> _activeGear;
		public List<GearConfig> activeGear
		{
			get
			{
				// Created on first access, so callers and the gear interface never see a null
				// list.
				if (_activeGear == null)
				{
					_activeGear = new List<GearConfig>();
				}
				return _activeGear;
			}
		}
		public GearConfig dragging;
		CharacterAnimationHandler	animHandler;
		
		List<GearConfig> IGearDataSource.GetGearConfig() { return activeGear; }
		List<AvatarPieceConfig> IGearDataSource.GetAvatarCustomization() { return null; }
		ItemId IGearDataSource.GetAvatarPieceColor(GearType forType) { return ItemId.None; }
		Color IGearDataSource.GetSkinColor()	{ return Color.white; }
		Gender IGearDataSource.GetGender()	{ return Gender.Unknown; }
		string IAnimatedObject.GetAnimationOverride()	{ return "Idle_Outfit"; }

		public Direction GetDirection() { return Direction.Down; }
		public Unit.State GetState() { return Unit.State.Standing; }
		public void OnAnimationTrigger ( string animation, string trigger, string customData ) {}
		public bool ShouldPrewarm() { return true; }
		
		public GearCustomizationData GetGearCustomization(string gearId) 
		{
			return ClientMetaGame.MetaPlayer.GetGearCustomizationData(gearId);
		}
		
		public void OnAnimationEnd ( string animation ) {}

		public float GetTimeScale() { return 1.0f; }
		public Color GetTint() { return Color.white; }
		public Color GetHitColor() { return Color.clear; }
		public float GetAlpha() { return 1.0f; }
		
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
			Init();
		}
		
		void Init()
		{
			// The handler lookup and Setup run only once. UpdateHero also calls Init, so it works
			// even if it runs before Start.
			if (animHandler == null)
			{
				animHandler = GetComponent<CharacterAnimationHandler>();
				animHandler.Setup();
			}
		}
		
		public void UpdateHero()
		{
			Init();
			GetComponent<HeroGearHandler>().Reset();
			animHandler.RequestAnimationRestart(false);
		}
		
		public void AddGear( GearConfig config )
		{
			// A gear with the same nameKey is a no-op; otherwise any gear in that slot is
			// replaced, which keeps one gear per slot. For example, with helmet A in the head
			// slot, adding helmet B removes A and adds B, while adding A again changes nothing.
			var g = activeGear.Find((GearConfig gear) => { return gear.nameKey == config.nameKey; });
			if ( g == null )
			{
				this.RemoveGear(config.slot);
				activeGear.Add( config );
			}
		}
		
		public void RemoveGear( GearType gearType )
		{
			var g = activeGear.Find((GearConfig gear) => { return gear.slot == gearType; });
			if ( g != null )
			{
				activeGear.Remove(g);
			}
		}
		
		public void OnAnimationStart ( string animation ) {}
		public void OnAnimationComplete ( string animation ) {}
	}
}
