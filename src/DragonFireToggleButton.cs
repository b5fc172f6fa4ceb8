/*
 * Wraps a Unity Toggle built from a DragonFireToggleButtonTemplate, copying a label plus
 * background and checkmark sprites with optional tints onto the spawned instance. AssignReferences
 * runs once the template is fetched and again whenever text is set. toggleButton and
 * SetInteractable give callers the underlying Toggle, and both tolerate an instance that does not
 * exist yet.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class DragonFireToggleButton : DragonFireUIItem {
        public Sprite backgroundImage;
        public Color backgroundImageTint = Color.clear;
        public Sprite checkMarkImage;
        public Color checkMarkImageTint = Color.clear;
        [HideInInspector]
        [SerializeField]
        private string _text;
        [HideInInspector]
        public string textKey;
        public string text {
            get { return _text; }
            set {
                // A runtime assignment clears textKey so localization does not replace it later.
                if (Application.isPlaying) {
                    textKey = null;
                }
                _text = value;
                AssignReferences();
            }
        }
        private DragonFireToggleButtonTemplate templateObj;

        /// <summary>
        /// Null before the instance and template exist.
        /// </summary>
        public Toggle toggleButton {
            get {
                if (templateObj != null) {
                    return templateObj.toggle;
                }
                return null;
            }
        }

        /// <summary>
        /// Does nothing until the template is fetched. The setting is not remembered for later.
        /// </summary>
        public void SetInteractable(bool interactable) {
            if (templateObj != null && templateObj.toggle != null) {
                templateObj.toggle.interactable = interactable;
            }
        }

        protected override void AssignReferences() {
            if (templateObj == null) { return; }

            if (!String.IsNullOrEmpty(text) && templateObj.text != null) {
                templateObj.text.Text = text;
            }
            if (backgroundImage != null && templateObj.backgroundImage != null) {
                templateObj.backgroundImage.sprite = backgroundImage;

                // Color.clear is treated as no tint, here and for the checkmark.
                if (backgroundImageTint != Color.clear) {
                    templateObj.backgroundImage.color = backgroundImageTint;
                }
            }
            // The item's checkMarkImage maps to the template's checkmarkImage field, whose name
            // differs in case.
            if (checkMarkImage != null && templateObj.checkmarkImage != null) {
                templateObj.checkmarkImage.sprite = checkMarkImage;

                if (checkMarkImageTint != Color.clear) {
                    templateObj.checkmarkImage.color = checkMarkImageTint;
                }
            }
        }

        protected override void FetchTemplateObject() {
            if (tempInstance == null) {
                templateObj = null;
                return;
            }
            templateObj = tempInstance.GetComponent<DragonFireToggleButtonTemplate>();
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
