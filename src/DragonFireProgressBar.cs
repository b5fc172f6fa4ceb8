/*
 * Styles a progress bar template instance with three optionally tinted sprites and a label, and
 * exposes its fill as a value from 0 to 100. AssignReferences copies the sprites and text after
 * the template is fetched. The progress property reads and writes the progress Image's fillAmount
 * directly and stores no value of its own.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire {
    public class DragonFireProgressBar : DragonFireUIItem {
        public Sprite backgroundImage;
        public Color backgroundImageTint = Color.clear;
        public Sprite progressImage;
        public Color progressImageTint = Color.clear;
        public Sprite borderImage;
        public Color borderImageTint = Color.clear;
        [SerializeField]
        [HideInInspector]
        private string _text;
        [HideInInspector]
        public string textKey;
        public string text {
            get { return _text; }
            set
            {
                // A direct runtime assignment drops textKey so localization will not overwrite it.
                if (Application.isPlaying)
                {
                    textKey = null;
                }
                _text = value;
                AssignReferences();
            }
        }
        /// <summary>
        /// A percent view of fillAmount. Before the template exists, reads return 0 and writes are
        /// dropped.
        /// </summary>
        public float progress {
            get {
                if (templateObj != null && templateObj.progressImage != null) {
                    // The int cast truncates toward zero, so a fill of 0.456 reads as 45, not
                    // 45.6.
                    return (int)(templateObj.progressImage.fillAmount * 100f);
                }
                return 0;
            }
            set {
                // Clamped first, so 150 gives a full bar (fillAmount 1), -5 an empty one, and 50
                // becomes 0.5.
                value = Mathf.Clamp(value, 0f, 100f);
                if (templateObj != null && templateObj.progressImage != null) {
                    templateObj.progressImage.fillAmount = value / 100f;
                }
            }
        }
        

        private DragonFireProgressBarTemplate templateObj;

        protected override void AssignReferences() {
            if (templateObj == null) { return; }

            if (backgroundImage != null && templateObj.backgroundImage != null) {
                templateObj.backgroundImage.sprite = backgroundImage;

                // Color.clear means no tint. The same rule holds for the progress and border
                // images below.
                if (backgroundImageTint != Color.clear) {
                    templateObj.backgroundImage.color = backgroundImageTint;
                }
            }
            if (progressImage != null && templateObj.progressImage != null) {
                templateObj.progressImage.sprite = progressImage;

                if (progressImageTint != Color.clear) {
                    templateObj.progressImage.color = progressImageTint;
                }
            }
            if (borderImage != null && templateObj.borderImage != null) {
                templateObj.borderImage.sprite = borderImage;

                if (borderImageTint != Color.clear) {
                    templateObj.borderImage.color = borderImageTint;
                }
            }
            // Empty text leaves the template's label as it is.
            if (!String.IsNullOrEmpty(text) && templateObj.text != null) {
                templateObj.text.Text = text;
            }
        }

        protected override void FetchTemplateObject() {
            if (tempInstance == null) {
                templateObj = null;
                return;
            }
            templateObj = tempInstance.GetComponent<DragonFireProgressBarTemplate>();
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
