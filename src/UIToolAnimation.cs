/*
 * Drives the Animator integer parameter "state" with Estate values. The Animator is fetched
 * through GetOrAddComponent in Awake, so SetState must not run before Awake.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class UIToolAnimation : MonoBehaviour 
    {

        public enum EControllertype
        {
            UI,
            BUTTON_TRANSITIONS
        }

        public enum Estate
        {
            IDLE,
            FORWARD,
            BACKWARDS
        }
        public EControllertype ControllerType;
        public Object uiToolAnimationOverridecontroller;

        private Animator animator;


        // Use this for initialization
        void Awake () {
            animator = gameObject.GetOrAddComponent<Animator>();
        }
	
        public void SetState(int state)
        {
            animator.SetInteger("state", state);
        }
    }
}
