/*
 * Base for every phone screen. Each subclass reports its View id, which PhoneUIMenuState.SetView
 * matches to pick the active screen. Visibility switches the Canvas, not the GameObject. Init
 * turns the top bar on with a localized title when required and activates the object. Back returns
 * to Main by default.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [RequireComponent( typeof( Canvas ) )]
    public abstract class PhoneUIView : MonoBehaviour
    {
        public new Canvas canvas
        {
            // Looked up once and cached afterwards.
            get { return _canvas ?? ( _canvas = this.GetOrAddComponent<Canvas>() ); }
        }

        private Canvas _canvas;

        public PhoneUIMenuState phoneUI
        {
            // The parent phone state is found once by searching upward and then cached.
            get { return _phoneUI ?? ( _phoneUI = GetComponentInParent<PhoneUIMenuState>() ); }
        }

        private PhoneUIMenuState _phoneUI;

        public abstract PhoneUIMenuState.View view { get; }

        public virtual bool visible {
            get { return canvas.enabled; }
            set { canvas.enabled = value; }
        }

        protected virtual string titleKey {
            // Empty by default; subclasses that show a top bar override it with a localization
            // key.
            get { return string.Empty; }
        }

        public virtual bool requiresTopBar { get { return true; } }

        protected virtual void Awake() { }

        public virtual void Init(object param = null)
        {
            if( requiresTopBar )
            {
                phoneUI.topBar.enabled = true;
                SetTitleFromOasisKey( titleKey );
            }

            // Activates a view that starts inactive, so SetView can select views whose objects are
            // disabled in the scene.
            if( !gameObject.activeSelf )
            {
                gameObject.SetActive( true );
            }
        }

        public virtual void Back()
        {
            phoneUI.SetView( PhoneUIMenuState.View.Main );
        }
        
        public virtual bool IsInProgresss()
        {
            return false;
        }

        protected void SetTitle( string title )
        {
            phoneUI.topBarText.Text = title;
        }

        public virtual void OnHomeButtonPressed() {}

        protected void SetTitleFromOasisKey( string oasisKey ) { SetTitle( LocalizationManager.Instance.GetText( oasisKey , false ) ); }
    }
}
