/*
 * Runs the in-game phone as a menu state. Show opens the phone over a given state, or over the
 * topmost one. It first pops any copy already on the stack, then pushes the cached static instance
 * if there is one, or the scene by name. On activation a coroutine loads the platform frame once
 * and initializes achievements data. It then picks the first view: InGameNews when the parameter
 * is an InGameNewsConfiguration, Main otherwise. Last, it plays the appear sound and raises the
 * animator "Show" flag. Back and home either hand off to the active view or clear "Show".
 * OnPhoneOut plays the disappear sound and pops the state four frames later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PhoneUIMenuState : MenuState
    {
        public enum View
        {
            Main,
            Stats,
            Messages,
            Achievements,
            Facebook,
            InGameNews,
            Settings,
            Avatar,
            Credits
        }

        public RectTransform content;
        public Canvas topBar;
        public DragonFireText topBarText;
        public GameObject phoneLayout;

        private PhoneUIView[] _views;
        /// <summary>
        /// Built on first access from every PhoneUIView under content, inactive ones included, then
        /// cached; views added after that are not picked up.
        /// </summary>
        private PhoneUIView[] views
        {
            get { return _views ?? (_views = content.GetComponentsInChildren<PhoneUIView>( true ).ToArray()); }
        }

        private PhoneUIView activePhoneUIView;

        private Animator animator;
        private GameObject phoneUIBackground;

        /// <summary>
        /// Instance reused by Show; it is assigned only after the first activation's short wait and
        /// cleared in OnDestroy.
        /// </summary>
        private static PhoneUIMenuState phoneUI;

        /// <summary>
        /// Always reports Hide; assignments are ignored.
        /// </summary>
        public override OnPopAction onPopAction { get { return OnPopAction.Hide; } set { } }

        public override void OnDestroy()
        {
            base.OnDestroy();

            phoneUI = null;
        }

        public static void Show(MenuState menuState = null)
        {
            menuState = menuState == null ? MenuManager.instance.GetTopmostState() : menuState;
            // Popping an existing phone first keeps it from appearing twice on the menu stack.
            if( MenuManager.instance.IsStateInMenuStack( "PhoneUIScene" ) )
            {
                MenuManager.instance.GetLoadedMenuState<PhoneUIMenuState>().Pop();
            }

            if( phoneUI != null )
                menuState.PushChild( phoneUI );
            else
                menuState.PushChild( "PhoneUIScene" );
        }

        public override void OnActivate(object param)
        {
            base.OnActivate( param );

            canvas.enabled = true;
            raycaster.enabled = true;
            StartCoroutine( AnimationCoroutine( param ) );
        }

        public IEnumerator AnimationCoroutine(object param)
        {
            // The frame is instantiated once per instance and reused on later activations. Only
            // the iPhone player gets the iPhone frame; every other platform, the editor included,
            // gets the Android one.
            if( phoneUIBackground == null )
            {
                if( Application.platform == RuntimePlatform.IPhonePlayer )
                {
                    yield return  OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.LoadAssetAsync( "PhoneUIFrameiPhone" , null );
                    var prefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>( "PhoneUIFrameiPhone", false );
                    phoneUIBackground = Instantiate( prefab, phoneLayout.transform, false ) as GameObject;
                }
                else
                {
                    yield return  OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.LoadAssetAsync( "PhoneUIFrameAndroid" , null );
	                var prefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>( "PhoneUIFrameAndroid", false );
                    phoneUIBackground = Instantiate( prefab, phoneLayout.transform, false ) as GameObject;
                }
            }

            animator = GetComponent<Animator>();

            Singleton<PhoneUIData>.Instance.achievements.Init();

            if( param is InGameNewsConfiguration )
            {
                SetView( View.InGameNews, param );
            }
            else
            {
                SetView( View.Main );
            }
            
            DragonFireSound.PlaySoundEvent( this, "Play_OPT_PHONE_APPEAR" );
            
            if( phoneUI == null )
            {
                // Until this 0.1 s wait ends on the first activation, phoneUI is still null, so a
                // Show call made meanwhile pushes the scene by name.
                yield return new WaitForSeconds( 0.1f );
                phoneUI = this;
            }
            animator.SetBool( "Show", true );
        }

        public void SetView( View view , object param = null)
        {
            // Hidden first; the chosen view's Init turns it back on only if that view's
            // requiresTopBar is true.
            topBar.enabled = false;

            foreach( var phoneUIView in views )
            {
                var visible = phoneUIView.view == view;
                
                if( visible )
                {
                    activePhoneUIView = phoneUIView;
                    phoneUIView.Init( param );
                }

                // Set after Init, so the selected view has already run Init and activated its
                // object before its canvas is enabled; every other view's canvas is disabled.
                phoneUIView.visible = visible;
            }
        }

        public override void OnFocus( bool focus )
        {
            base.OnFocus( focus );
            if( focus )
            {
                foreach( var phoneUIView in views )
                {
                    // On focus, the views and top bar take this state's layer so they render and
                    // raycast on the same layer as the phone.
                    phoneUIView.gameObject.layer = gameObject.layer;
                    topBar.gameObject.layer = gameObject.layer;
                }
            }
        }

        public void Back()
        {
            // On Main, Back closes the phone through the animator; on any other view, the view's
            // own Back runs, which by default returns to Main.
            if( activePhoneUIView != null && activePhoneUIView.view == View.Main )
            {
                animator.SetBool( "Show", false );
            }
            else if( activePhoneUIView != null )
            {
                activePhoneUIView.Back();
            }
        }

        public override void OnBackKeyPressed()
        {
            Back();
        }

        public override void OnHomePressed()
        {
            activePhoneUIView.OnHomeButtonPressed();
            // On the Achievements view the phone stays open while IsInProgresss reports true; on
            // every other view, home closes it.
            if (activePhoneUIView.view == View.Achievements)
            {
                if (activePhoneUIView.IsInProgresss() == false)
                {
                    animator.SetBool( "Show", false );
                }
            }
            else
            {
                animator.SetBool( "Show", false );
            }
        }

        public void OnPhoneOut()
        {
            DragonFireSound.PlaySoundEvent( this, "Play_OPT_PHONE_DISAPPEAR" );
            StartCoroutine( PhoneOutCoroutine() );
        }

        public IEnumerator PhoneOutCoroutine()
        {
            // Four frames pass between the disappear sound and Pop.
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            Pop();
        }
    }
}
