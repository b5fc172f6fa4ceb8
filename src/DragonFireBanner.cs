/*
 * Copies a banner's inspector settings (background sprite, tint, text) onto the
 * DragonFireBannerTemplate found on the spawned template instance. The base class creates the
 * instance. FetchTemplateObject then caches the template component, and AssignReferences copies
 * the values onto it. After that, each assignment to text runs AssignReferences again, so the
 * change appears at once.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire {
    public class DragonFireBanner : DragonFireUIItem {
        public Sprite backgroundImage;
        public Color backgroundImageTint = Color.clear;
        [HideInInspector]
        [SerializeField]
        private string _text;
        [HideInInspector]
        public string textKey;
        public string text {
            get { return _text; }
            set {
                // At runtime a direct assignment clears textKey, so AssignLocalizedText will not
                // replace it. AssignLocalizedText also goes through this setter, so it clears the
                // key right after its own lookup.
                if (Application.isPlaying) {
                    textKey = null;
                }
                _text = value;

                AssignReferences();
            }
        }
        private DragonFireBannerTemplate templateObj;

        protected override void AssignReferences() {
            if (templateObj == null) { return; }

            if (backgroundImage != null && templateObj.backgroundImage != null) {
                templateObj.backgroundImage.sprite = backgroundImage;
                if (backgroundImageTint != Color.clear) {
                    templateObj.backgroundImage.color = backgroundImageTint;
                }
            }       
            // Empty or null text leaves whatever the template label already shows.
            if (!String.IsNullOrEmpty(text) && templateObj.text != null) {
                templateObj.text.Text = text;
            }
            
        }

        protected override void FetchTemplateObject() {
            if (tempInstance == null) {
                templateObj = null;
                return;
            }
            templateObj = tempInstance.GetComponent<DragonFireBannerTemplate>();
        }

        protected override void AssignLocalizedText()
        {
            if (!String.IsNullOrEmpty(textKey))
            {
                text = LocalizationManager.Instance.GetText(textKey);
            }
        }
    }
}
