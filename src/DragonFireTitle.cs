/*
 * Sets the text of a title template instance. After the base class spawns the template,
 * FetchTemplateObject caches its DragonFireTitleTemplate and AssignReferences copies the text.
 * Each later text assignment copies it again.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DragonFireTitle : DragonFireUIItem
    {
        [SerializeField]
        [HideInInspector]
        private string _text;
        [HideInInspector]
        public string textKey;
        public string text {
            get { return _text; }
                set {
                    // At runtime a direct value clears textKey, so AssignLocalizedText stops
                    // replacing it. Its own assignment through this setter clears the key as well.
                    if (Application.isPlaying) {
                        textKey = null;
                    }
                    _text = value;
                    AssignReferences();
                }
            }
        private DragonFireTitleTemplate templateObj;

        protected override void AssignReferences() {
            if (templateObj == null) { return; }

            // Empty text is skipped.
            if (!String.IsNullOrEmpty(text) && templateObj.text != null) {
                templateObj.text.Text = text;
            }
        }

        protected override void FetchTemplateObject() {
            if (tempInstance == null) {
                templateObj = null;
                return;
            }
            templateObj = tempInstance.GetComponent<DragonFireTitleTemplate>();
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
