/*
 * Runs the outfit-editing menu screen. It times how long the screen is open and flags when the
 * active outfit changes. On leaving, it logs a tracking event with the whole-second duration if
 * anything changed, then saves the outfit and either returns to the previous level or loads the
 * avatar maker scene.
 */
using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class OutfitPopupUI : MenuState
	{
		public const string FromNoSlotsPopup = "FromNoSlotsPopup";

		public OutfitUI outfitUI;

		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so it is null while no screen exists.
		/// </summary>
		public static OutfitPopupUI instance;
		
		public WidgetPlayerDeckBrowser widgetPlayerDeckBrowser;

		/// <summary>
		/// Reset in Start and grown each frame in Update; cast to int when logged, so 12.8 seconds
		/// is sent as 12.
		/// </summary>
		private float timeInOutfitBuilder;
		private bool outfitModified;
		
		public Canvas mainUICanvas;

		public override void Awake()
		{
			base.Awake();
			instance = this;
		}

		public override void Update()
		{
			base.Update();
			timeInOutfitBuilder += Time.deltaTime;
		}

		public void OpenAvatarCustomization()
		{
			if(HandleExit(false))
			{
				AvatarMakerMenuState.InitializationData data = new AvatarMakerMenuState.InitializationData();
				AvatarMakerMenuState.initializationData = data;
				data.mode = AvatarMakerMode.LaterTimeCustomization;
				LevelLoader.LoadScene("AvatarMakerScene", true, false, null);
			}
		}

		public void Start()
		{
			DragonFireSound.PlaySoundEvent(this, "PlayAmbMenuDeckbuilder");
			timeInOutfitBuilder = 0;
			outfitModified = false;

			// Also broadcast on open, so listeners show the current gear before any edit.
			Messenger.Broadcast("OutfitScreenGearChanged");
			
			widgetPlayerDeckBrowser.Setup();
		}
		
		/// <summary>
		/// Returns true if it's OK to exit the state and inform that the changes have been saved.
		/// </summary>
		bool HandleExit(bool requireValidDeck)
		{
			if(outfitModified)
			{
				Dictionary<string, object> eventData = new Dictionary<string, object>();
				eventData.Add("duration", (int)timeInOutfitBuilder);

				OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogCustomEvent("custom.player.outfitModified", eventData);
			}

			// The save runs on every exit, whether or not outfitModified was set.
			SingletonMonoBehaviour<OutfitUI>.Instance.SaveOutfit();

			return true;
		}

		public void OnBackButtonClicked()
		{
			if(HandleExit(true))
			{
				LevelLoader.BackToPreviousLevel();
			}
		}
		
		public void OnActiveOutfitChanged()
		{
			outfitModified = true;
			Messenger.Broadcast("OutfitScreenGearChanged");
		}

		public void OnColorPalettePressed()
		{
			outfitUI.OnColorPalettePressed();
		}
		
		public override void OnBackKeyPressed( )
		{
			// The back key first closes an open color palette and only leaves the screen when none
			// is open.
			if( outfitUI.colorPaletteActive )
			{
				outfitUI.OnColorPalettePressed();
			}
			else
			{
				OnBackButtonClicked();
			}

		}

		public override void OnDestroy()
		{
			DragonFireSound.PlaySoundEvent(this, "StopAmbMenuDeckbuilder");
			base.OnDestroy();
			instance = null;
		}

		public override void OnFocus(bool focus)
		{
			base.OnFocus(focus);
			if(focus)
			{
				OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("Wardrobe");
			}
		}

	}
}
