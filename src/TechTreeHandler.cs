/*
 * Shows a card's tech tree on this object's own canvas, which starts hidden and ignores clicks.
 * Awake subscribes to camera-setup and peel messages, and Start announces the handler through the
 * messenger. InitTechTree must run before any card-based property is read, because they all go
 * through the popup it stores. It then broadcasts an edit message, refreshes stickers and theme
 * backgrounds, clears old particles, plays the open sound and flips the card. HandleBack applies
 * the tree, broadcasts the change and flips the card back, while the camera methods copy the popup
 * canvas's camera and layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TechTreeHandler : SingletonMonoBehaviour<TechTreeHandler>
	{
		[Header( "Scene references" )]
		public RectTransform techTreeContainer;
		public Transform levelStar;
		public UnityEngine.UI.Image[] backgrounds;

		[Tooltip( "Evolve's levelbar" )]
		public LevelBarUI levelBarUI;

		[Header( "Optimization layers" )]
		public RectTransform slotFrameContainer;
		public RectTransform slotIconContainer;
		public RectTransform slotEffectTextContainer;

		/// <summary>
		/// Holds effects spawned by ShowStickerEffect; InitTechTree destroys and clears them so
		/// effects from a previous card do not remain.
		/// </summary>
		List<GameObject> particleEffects = new List<GameObject>();

		public CardPopup cardPopup { get; private set; }
		/// <summary>
		/// These chained properties read through cardPopup.activeCard, so they throw
		/// NullReferenceException until InitTechTree has assigned cardPopup.
		/// </summary>
		int cardId { get { return card.config.Id; } }
		public CardUI cardUI { get { return cardPopup.activeCard; } }
		Card card { get { return cardUI.Card; } }
		TechTreeConfig techtreeConfig { get { return card.techTree.config; } }
		string theme { get { return card.config.theme; } }
		/// <summary>
		/// Recomputed from the card's theme tag on every read.
		/// </summary>
		int themeIndex { get { return ThemeUtil.GetThemeIndexFromTag( theme ); } }

		public Canvas canvas { get; private set; }
		public UnityEngine.UI.GraphicRaycaster graphicRaycaster { get; private set; }

		/// <summary>
		/// The popup also serves as the menu state whose canvas camera, layer and particle helper
		/// are borrowed here.
		/// </summary>
		public MenuState menuState { get { return cardPopup; } }


		public bool isActive { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			Messenger.AddListener( "MenuStateCameraSetup", OnSetupCameras );
			Messenger.AddListener( "TechTreePeeled", OnTechTreePeeled );
			canvas = GetComponent<Canvas>();
			graphicRaycaster = GetComponent<UnityEngine.UI.GraphicRaycaster>();
			canvas.enabled = false;
			graphicRaycaster.enabled = false;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Messenger.RemoveListener( "MenuStateCameraSetup", OnSetupCameras );
			Messenger.RemoveListener( "TechTreePeeled", OnTechTreePeeled );

		}

		protected void Start()
		{
			canvas.enabled = false;

			// Passes this instance to listeners once Awake has set up the canvas and
			// subscriptions.
			Messenger<TechTreeHandler>.Broadcast( "TechTreeLoaded", this );
		}

		public void HandleBack()
		{
			Messenger.Broadcast( "CardTechTreeHandleDeferOps" );
			// The tree is applied before CardTechTreeChanged goes out, so listeners see the
			// applied state.
			card.techTree.Apply( 0 );
			Messenger<int>.Broadcast( "CardTechTreeChanged", card.config.Id );

			GetComponent<TechTreeAnimation>().AnimateCardFlip();
			isActive = false;
		}

		public void InitTechTree( CardPopup cardPopup )
		{
			// Stored first because card, cardId and techtreeConfig all derive from it.
			this.cardPopup = cardPopup;

			if ( card.techTree == null )
			{
				Debug.LogError( "Card " + cardId + " does NOT have techtree!!!" );
				return;
			}
			if ( card == null )
			{
				Debug.LogError( "Card " + cardId + " does not exist" );
				return;
			}

			if ( techtreeConfig == null )
			{
				Debug.LogError( "Card " + cardId + " does not have techtree!" );
				return;
			}

			// Set up tree state

			Messenger<int>.Broadcast( "CardTechTreeEdit", card.config.Id );

			UpdateStates( init: true );

			UpdateThemeColors();

			// Destroy particle effects
			foreach ( var particle in particleEffects )
			{
				Destroy( particle );
			}
			particleEffects.Clear();

			DragonFireSound.PostEvent( "Play_DB_TT_OPEN", gameObject );

			GetComponent<TechTreeAnimation>().AnimateCardFlip();
			isActive = true;
		}

		public void UpdateThemeColors()
		{
			for ( int i = 0; i < backgrounds.Length; i++ )
			{
				UnityEngine.UI.Image background = backgrounds[ i ];
				if ( background != null )
				{
					// Every background except the one at the theme's index is shown; with
					// themeIndex 1 and three images, 0 and 2 are enabled and 1 is hidden.
					background.enabled = i != themeIndex;
				}
			}
		}

		void UpdateStates( bool init = false )
		{
			Int32 fullLevel = card.starLevel;

			// Columns span [xOffset, xEnd); for example, offset 2 and width 3 visit x = 2, 3 and
			// 4, all on row 0.
			int xOffset = TechTreeConfig.StickerOffset( card.config, fullLevel );
			int xEnd = xOffset + TechTreeConfig.StickerWidth( card.config, fullLevel );

			// Update sticker states
			for ( int line = 0; line < 1; line++ )
			{
				for ( int x = xOffset; x < xEnd; x++ )
				{
					UpdateSticker( x, line, init );
				}
			}
		}

		void UpdateSticker( int x, int y, bool init )
		{

		}

		void OnTechTreePeeled()
		{
			Debug.Log( "Peeled!" );
		}

		void OnSetupCameras()
		{
			// Nothing is copied before a popup has been assigned.
			if ( menuState != null )
			{
				// Update canvas type
				canvas.worldCamera = menuState.canvas.worldCamera;
				gameObject.layer = menuState.gameObject.layer;

				// Update resolution
				bool enabled = canvas.enabled;
				// Cycling the scaler while the canvas is briefly enabled makes it reapply its
				// scaling under the new camera, and then the earlier visibility is restored.
				canvas.enabled = true;
				UnityEngine.UI.CanvasScaler scaler = GetComponent<UnityEngine.UI.CanvasScaler>();
				scaler.enabled = false;
				scaler.enabled = true;
				canvas.enabled = enabled;
			}
		}

		public void InitializeCamera()
		{
			// Runs only while no camera is set; unlike OnSetupCameras, it also copies the render
			// mode.
			if ( canvas.worldCamera == null )
			{
				// Update canvas type
				canvas.worldCamera = menuState.canvas.worldCamera;
				gameObject.layer = menuState.gameObject.layer;
				canvas.renderMode = menuState.canvas.renderMode;

				// Update resolution
				bool enabled = canvas.enabled;
				canvas.enabled = true;
				UnityEngine.UI.CanvasScaler scaler = GetComponent<UnityEngine.UI.CanvasScaler>();
				scaler.enabled = false;
				scaler.enabled = true;
				canvas.enabled = enabled;
			}

		}

		public void ShowStickerEffect( Transform transform )
		{
			// Tracked so the next InitTechTree can destroy it.
			particleEffects.Add( menuState.ShowParticleEffect( "StickerPuffFXUI", transform ) );
		}
	}
}
