/*
 * Test driver checked every frame. Holding W sets the UIToolAnimation on the same object to
 * FORWARD and holding S sets it to BACKWARDS, with W winning when both are held. Releasing both
 * keys leaves the last state in place.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class TestUIToolAnimation : MonoBehaviour
    {
        private UIToolAnimation uiToolAnimation;

        // Use this for initialization
        void Start()
        {
            uiToolAnimation = GetComponent<UIToolAnimation>();
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKey(KeyCode.W))
            {
                if (uiToolAnimation != null)
                    uiToolAnimation.SetState((int)UIToolAnimation.Estate.FORWARD);
            }
            else if (Input.GetKey(KeyCode.S))
            {
                if (uiToolAnimation != null)
                    uiToolAnimation.SetState((int)UIToolAnimation.Estate.BACKWARDS);
            }
        }
    }
}
