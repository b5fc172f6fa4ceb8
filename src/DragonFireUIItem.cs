/*
 * Base for the DragonFire UI items. At play-mode start it instantiates a reference template prefab
 * as a stretched child, then lets the subclass cache its typed template component, copy settings
 * onto it and resolve localized text. CreatePrefab calls FetchTemplateObject before
 * AssignReferences because AssignReferences returns early until the template is cached.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire {
    [ExecuteInEditMode]
    [SelectionBase]
    public class DragonFireUIItem : MonoBehaviour {
        [SerializeField]
        [HideInInspector]
        private DragonFireUITemplate _referenceTemplate;
        public DragonFireUITemplate referenceTemplate {
            get {
                return _referenceTemplate;
            }
            set {
                DragonFireUITemplate tmpReferenceTemplate = _referenceTemplate;
                _referenceTemplate = value;
                // Compares against the previous value so OnReferenceTemplateChanged is called only
                // on a real change.
                if (referenceTemplate != tmpReferenceTemplate) {
                    OnReferenceTemplateChanged();
                }
            }
        }

        /// <summary>
        /// Not serialized, so Unity keeps no reference to the spawned child, and Instance recreates
        /// it on demand.
        /// </summary>
        [NonSerialized]
        protected GameObject tempInstance;

        private GameObject referenceTemplateObject {
            get {
                if (_referenceTemplate != null) {
                    return _referenceTemplate.gameObject;
                }
                return null;
            }
        }

        public GameObject Instance {
            get {
                // Lazily creates the instance. In edit mode createUIItem does nothing, so this can
                // stay null.
                if (tempInstance == null) {
                    createUIItem();
                }
                return tempInstance;
            }
        }


        void Start() {
            createUIItem();
        }

        protected virtual void createUIItem() {
            if (Application.isPlaying) {
                CreatePrefab();
                AssignLocalizedText();
            }
        }

        /*
         * Creates new prefab from reference prefab and sets it as child in this gameObject.
         * If an instance already exists, it is kept as it is.
         */
        protected virtual void CreatePrefab() {
            if (referenceTemplateObject == null) { return; } // if we have not set reference, we do not touch existing object
            if (tempInstance != null) { return; }

            tempInstance = Instantiate(referenceTemplateObject, Vector3.zero, Quaternion.identity) as GameObject;
            // Passing false keeps the template's local position, rotation and scale instead of
            // preserving world values.
            tempInstance.transform.SetParent(transform, false);

            // The template root needs a RectTransform. Anchors from 0 to 1 with zero offsets
            // stretch it to fill this object exactly.
            RectTransform rect = tempInstance.GetComponent<RectTransform>();
            rect.anchorMax = Vector3.one;
            rect.anchorMin = Vector3.zero;
            rect.offsetMin = Vector3.zero;
            rect.offsetMax = Vector3.zero;

            FetchTemplateObject();
            AssignReferences();
        }

        protected virtual void AssignReferences() {
        }

        protected virtual void FetchTemplateObject() {
        }

        protected virtual void AssignLocalizedText() {
        }

        /*
         * Trigger this function when reference template has changed
         */
        public void OnReferenceTemplateChanged() {
            
        }
    }
}
