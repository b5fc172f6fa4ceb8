/*
 * Drives a button instance built from a DragonFireButtonTemplate. AssignReferences copies the
 * sprites, tint, two text labels and the click event onto it after the template is fetched, and
 * again on each text change. This item keeps its localization keys and records explicit overrides
 * in flags, so it can localize again when the DragonFireOnlanguageChanged message arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class DragonFireButton : DragonFireUIItem {
        public Sprite image;
        public Sprite iconImage;
        public Color imageTint = Color.clear;
        [SerializeField]
        [HideInInspector]
        private string _text;
        [HideInInspector]
        public string textKey;
        public Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
        public string text {
            get { return _text; }
            set {
                // At runtime a direct assignment marks the label as overridden, which stops
                // AssignLocalizedText from replacing it. The key itself is kept.
                if (Application.isPlaying) {
                    textOverriden = true;
                }
                _text = value;
                AssignReferences();
            }
        }
        [SerializeField]
        [HideInInspector]
        private string _text2;
        [HideInInspector]
        public string text2Key;
        public string text2 {
            get { return _text2; }
            set {
                if (Application.isPlaying)
                {
                    text2Overriden = true;
                }
                _text2 = value;
                AssignReferences();
            }
        }
        /// <summary>
        /// Forces the instance to be created if no template is cached yet, then reports whether the
        /// template has a first label. In edit mode createUIItem does nothing, so this can return
        /// false.
        /// </summary>
        public bool HasTextObj() {
            if (templateObj == null) {
                createUIItem();
            }
            return templateObj != null && templateObj.text != null;
        }

        public bool HasText2Obj() {
            if (templateObj == null) {
                createUIItem();
            }
            return templateObj != null && templateObj.text2 != null;
        }
        
        
        private DragonFireButtonTemplate templateObj;
        private bool textOverriden;
        private bool text2Overriden;

        public Button button
        {
            get
            {
                if (templateObj != null)
                {
                    return templateObj.button;
                }
                return null;
            }
        }

        public void SetInteractable(bool interactable)
        {
            if (Instance != null && templateObj.button != null)
            {
                templateObj.button.interactable = interactable;
            }
        }

        /// <summary>
        /// Subscription and removal are both gated on play mode so they stay paired.
        /// </summary>
        void Awake()
        {
            if (Application.isPlaying)
            {
                Messenger.AddListener("DragonFireOnlanguageChanged", OnLanguageChanged);
            }
        }

        void OnDestroy()
        {
            if (Application.isPlaying)
            {
                Messenger.RemoveListener("DragonFireOnlanguageChanged", OnLanguageChanged);
            }
        }

        void OnLanguageChanged()
        {
            AssignLocalizedText();
        }

        protected override void AssignReferences() {
            if (templateObj == null) { return; }

            if (image != null && templateObj.image != null) {
                templateObj.image.sprite = image;

                if (imageTint != Color.clear) {
                    templateObj.image.color = imageTint;
                }
            }
            if (iconImage != null && templateObj.iconImage != null) {
                templateObj.iconImage.sprite = iconImage;
            }
            if (templateObj.text != null) {
                // Writes when either side is non-empty, so clearing text also clears a label that
                // shows something. When both are empty the label is left untouched.
                if (!String.IsNullOrEmpty(text) || !String.IsNullOrEmpty(templateObj.text.Text))
                {
                    templateObj.text.Text = text;
                }
            }
            if (templateObj.text2 != null) {
                if (!String.IsNullOrEmpty(text2) || !String.IsNullOrEmpty(templateObj.text2.Text))
                {
                    templateObj.text2.Text = text2;
                }
            }
            if (onClick != null && templateObj.button != null) {
                // Assigns the event object itself, so listeners added to onClick later also fire
                // from the button.
                templateObj.button.onClick = onClick;
            }
        }

        protected override void FetchTemplateObject() {
            if (Instance == null || tempInstance == null) {
                templateObj = null;
                return;
            }
            templateObj = tempInstance.GetComponent<DragonFireButtonTemplate>();
        }

        protected override void AssignLocalizedText()
        {
            if (!textOverriden && !String.IsNullOrEmpty(textKey))
            {
                // Assigning through the setter sets the flag. Resetting it right after keeps a
                // localized value from counting as an override, so a later language change can
                // replace it again.
                text = LocalizationManager.Instance.GetText(textKey);
                textOverriden = false;
            }

            if (!text2Overriden && !String.IsNullOrEmpty(text2Key))
            {
                text2 = LocalizationManager.Instance.GetText(text2Key);
                text2Overriden = false;
            }
        }
    }
}
