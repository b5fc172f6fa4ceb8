/*
 * Generic popup that shows text passed as a Message or a plain string. A Message can make the
 * popup non-closable and can carry data that is handed back through Pop when it closes.
 */
using UnityEngine;
using TMPro;

namespace PrivoTro.DragonFire
{
    // message popup for showing generic info popups
    public class MessagePopup : Popup
    {
        /// <summary>
        /// Activation payload. closable defaults to true, and customData is returned on close.
        /// </summary>
        public class Message
        {
            public string text;
            public object customData;
            public bool closable = true;
        }

        public RectTransform closeBtn;
        public TextMeshProUGUI text;
        private bool closable;
        private object customData;


        /// <summary>
        /// Resets the closable state and custom data first, so values from an earlier activation
        /// never carry over. A payload of any other type leaves the previous text on screen.
        /// </summary>
        public override void OnActivate(object data)
        {
            closable = true;
            customData = null;

            if (data is Message)
            {
                var m = data as Message;

                text.text = m.text;
                closable = m.closable;
                customData = m.customData;
            }
            else if (data is string)
            {
                var s = data as string;
                text.text = s;
            }

            if (closeBtn != null)
            {
                // The close button is shown only when closing is allowed.
                closeBtn.gameObject.SetActive(closable);
            }
        }

        /// <summary>
        /// Does nothing while closing is disabled; otherwise it pops and returns customData to the
        /// caller.
        /// </summary>
        public void Close()
        {
            if (closable)
            {
                Pop(customData);
            }
        }

        /// <summary>
        /// Called when the back key is pressed.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            // Back goes through Close, so a non-closable message also ignores the back key.
            Close();
        }
    }
}
