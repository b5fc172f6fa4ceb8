/*
 * Base phone app button. A click plays the select sound and asks the nearest parent
 * PhoneUIMenuState to show the configured view. Subclasses override OnClick to do something else.
 */
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    [RequireComponent(typeof(Button))]
    public class PhoneUIAppButton : MonoBehaviour {

        public PhoneUIMenuState.View view;

        private PhoneUIMenuState _phoneUIMenuState;

        protected PhoneUIMenuState phoneUIMenuState {
            get {
                // Looked up in the parents on first use and cached after that.
                return _phoneUIMenuState ?? (_phoneUIMenuState = GetComponentInParent<PhoneUIMenuState>());
            }
        }

        void Awake() {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        protected virtual void OnClick() {
            DragonFireSound.PlaySoundEvent(this, "Play_OPT_SELECT_ICON");
            phoneUIMenuState.SetView(view);
        }
    }
}
