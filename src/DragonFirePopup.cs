/*
 * Fills a popup template instance with a title, description, image and close-button handler.
 * AssignReferences copies these values once FetchTemplateObject has cached the
 * DragonFirePopupTemplate. Setting title or description afterwards pushes the change straight to
 * the template. Localization keys for both texts are resolved through AssignLocalizedText after
 * the instance is created.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class DragonFirePopup : DragonFireUIItem {
        [HideInInspector]
        [SerializeField]
        private string _title;
        [HideInInspector]
        public string titleKey;
        public Sprite image;
        public Color titleColor = Color.clear;
        public Color descriptionColor = Color.clear;
        public Color imageTint = Color.clear;
        [HideInInspector]
        [SerializeField]
        private string _description;
        [HideInInspector]
        public string descriptionKey;
        public Button.ButtonClickedEvent onCloseButtonClick = new Button.ButtonClickedEvent();

        public string title {
            get { return _title; }
            set {
                // At runtime a direct value drops titleKey, so localization no longer overrides
                // it. AssignLocalizedText also goes through this setter, so it clears the key
                // after looking it up.
                if (Application.isPlaying) {
                    titleKey = null;
                }
                _title = value;
                AssignReferences();
            }
        }

        public string description {
            get { return _description; }
            set {
                if (Application.isPlaying) {
                    descriptionKey = null;
                }
                _description = value;
                AssignReferences();
            }
        }
        private DragonFirePopupTemplate templateObj;
        /// <summary>
        /// Null until the instance exists and its template has been fetched.
        /// </summary>
        public Button closeButton
        {
            get
            {
                if (templateObj != null)
                {
                    return templateObj.closeButton;
                }
                return null;
            }
        }
        
        protected override void AssignReferences() {
            if (templateObj == null) { return; }

            if (!String.IsNullOrEmpty(title) && templateObj.title != null) {
                templateObj.title.Text = title;
            }
            // Colour is applied independently of the text, so a tint works even when the template
            // keeps its own title. Color.clear means the template colour is left as it is.
            if (templateObj.title != null && titleColor != Color.clear) {
                templateObj.title.Color = titleColor;
            }
            if (image != null && templateObj.image != null) {
                templateObj.image.sprite = image;

                if (imageTint != Color.clear) {
                    templateObj.image.color = imageTint;
                }
            }
            // An empty description leaves the template's own text in place.
            if (!String.IsNullOrEmpty(description) && templateObj.description != null) {
                templateObj.description.Text = description;
            }
            if (templateObj.description != null && descriptionColor != Color.clear) {
                templateObj.description.Color = descriptionColor;
            }
            if (templateObj.closeButton != null && onCloseButtonClick != null) {
                // Replaces the button's whole click event with this one, discarding listeners set
                // on the template's button.
                templateObj.closeButton.onClick = onCloseButtonClick;
            }
        }

        protected override void FetchTemplateObject() {
            if (tempInstance == null) {
                templateObj = null;
                return;
            }
            templateObj = tempInstance.GetComponent<DragonFirePopupTemplate>();
        }

        protected override void AssignLocalizedText()
        {
            if (!String.IsNullOrEmpty(titleKey))
            {
                title = LocalizationManager.Instance.GetText(titleKey);
            }
            if (!String.IsNullOrEmpty(descriptionKey))
            {
                description = LocalizationManager.Instance.GetText(descriptionKey);
            }
        }
    }
}
