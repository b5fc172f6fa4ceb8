/*
 * Modal chat-style popup that receives messages through Messenger events and stacks one left- or
 * right-aligned view per message. Opening scales the root in from zero, and closing scales it out,
 * runs the registered close callbacks once and destroys the object. When a message is followed by
 * another that plays next, an "incoming" placeholder is shown and skipping is enabled. Otherwise
 * the close buttons are enabled, and dismissing the last view is queued to run on close.
 * displayCoroutine tracks the running scale animation, and Close is ignored while it is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
    public class ModalIngameMessagePopup : MonoBehaviour
    {
        public RectTransform popupRoot;
        public RectTransform listViewRoot;
        public Button visualCloseButton;
        public Button[] closeButtons;
        public Button skipMessageButton;
        public float popupDisplayTime = 0.3f;
        public float popupHideTime = 0.3f;
        public IngameMessageView viewTemplateLeft;
        public IngameMessageView viewTemplateRight;
        public GameObject incomingViewTemplateLeft;
        /// <summary>
        /// Placeholder prefabs for the next message. Their first child Button dismisses the current
        /// view.
        /// </summary>
        public GameObject incomingViewTempalteRight;

        private GameObject currentIncomingMessageView;
        /// <summary>
        /// Non-null while a show or hide scale animation runs; BringToView clears it when the tween
        /// ends.
        /// </summary>
        private Coroutine displayCoroutine;
        private Coroutine incomingMessageCoroutine;

        private List<IngameMessageView> views = new List<IngameMessageView>();
        /// <summary>
        /// Accumulated close callbacks. They are invoked once in CloseSequence and then cleared.
        /// </summary>
        private System.Action OnPopupClosed;

        private IngameMessageView currentView
        {
            // The most recently added view, or null when no message has been shown.
            get { return views.Count > 0 ? views[views.Count - 1] : null; }
        }

        /// <summary>
        /// Listeners are registered only while the object is enabled and are removed in OnDisable,
        /// so a disabled popup ignores both events.
        /// </summary>
        void OnEnable()
        {
            Messenger<IngameMessageView.IngameMessageData>.AddListener("DisplayModalIngameMessage", DisplayMessage);
            Messenger<string>.AddListener("HideModalIngameMessage", HideMessage);
        }

        void OnDisable()
        {
            Messenger<IngameMessageView.IngameMessageData>.RemoveListener("DisplayModalIngameMessage", DisplayMessage);
            Messenger<string>.RemoveListener("HideModalIngameMessage", HideMessage);
        }

        /// <summary>
        /// Starts the opening animation and hides the close and skip controls until a message
        /// decides which one applies.
        /// </summary>
        void Awake()
        {
            StartCoroutine(DisplaySequence());

            SetClosingEnabled(false);
            SetSkippingEnabled(false);
        }

        /// <summary>
        /// Stops any running scale animation so that two tweens never drive popupRoot at the same
        /// time.
        /// </summary>
        IEnumerator DisplaySequence()
        {
            if (displayCoroutine != null)
            {
                StopCoroutine(displayCoroutine);
            }
            displayCoroutine = StartCoroutine(BringToView(true, popupDisplayTime));
            yield return displayCoroutine;
        }

        /// <summary>
        /// When showing, the scale starts at zero; when hiding, it starts from the current scale.
        /// One frame passes before the tween starts. SetUpdate(true) makes the tween ignore
        /// Time.timeScale, so it also runs while the game is paused.
        /// </summary>
        IEnumerator BringToView(bool show, float time)
        {
            popupRoot.transform.localScale = show ? Vector3.zero : popupRoot.transform.localScale;
            yield return null;
            var tween = popupRoot.transform.DOScale((show ? 1.0f : 0.0f), time).SetUpdate(true);
           
            if (show)
                DragonFireSound.PostEvent("Play_Messagewindow_appear", this.gameObject, null, null);
            else
                DragonFireSound.PostEvent("Play_Messagewindow_disappear", this.gameObject, null, null);

            yield return tween.WaitForCompletion();
            displayCoroutine = null;
        }

        /// <summary>
        /// A close request during the show or hide animation is dropped.
        /// </summary>
        public void Close()
        {
            if (displayCoroutine == null)
            {
                StartCoroutine(CloseSequence());
            }
        }

        /// <summary>
        /// Dismisses the newest view.
        /// </summary>
        public void SkipMessage()
        {
            currentView.Dismiss();
        }

        public IEnumerator CloseSequence()
        {
            if (displayCoroutine != null)
            {
                StopCoroutine(displayCoroutine);
            }
            displayCoroutine = StartCoroutine(BringToView(false, popupHideTime));
            yield return displayCoroutine;
            if (OnPopupClosed != null)
            {
                OnPopupClosed();
                OnPopupClosed = null;
            }
            // The callbacks run before the object is destroyed, while its references are still
            // valid.
            Destroy(gameObject);
        }

        /// <summary>
        /// Clears any pending incoming placeholder first, so at most one placeholder exists at a
        /// time.
        /// </summary>
        void DisplayMessage(IngameMessageView.IngameMessageData message)
        {
            // first, remove any possible incoming message
            if (incomingMessageCoroutine != null)
            {
                StopCoroutine(incomingMessageCoroutine);
            }

            if (currentIncomingMessageView != null)
            {
                Destroy(currentIncomingMessageView);
            }

            // now create new message
            // create new messageview
            IngameMessageView messageView = Instantiate(
                message.ingameMessage.IsLeftSide() ? viewTemplateLeft : viewTemplateRight);
            // Passing false keeps the template's local layout under the list root.
            messageView.gameObject.transform.SetParent(listViewRoot.transform, false);
            messageView.SetMessageData(message);
            messageView.OnDisplay();

            views.Add(messageView);


            IngameMessage nextMessage = message.ingameMessageThread.NextMessage(message.ingameMessage);
            // Needs both the playNext flag and an actual next message in the thread. Otherwise
            // this is the last message, and closing is enabled with its Dismiss queued for close
            // time.
            if (message.ingameMessage.playNext && nextMessage != null)
            {
                // start incoming message
                incomingMessageCoroutine = StartCoroutine(DisplayIncomingMessage(messageView, nextMessage.IsLeftSide()));
                SetSkippingEnabled(true);
            }
            else
            {
                SetClosingEnabled(true, messageView.Dismiss);
                SetSkippingEnabled(false);
            }
        }

        /// <summary>
        /// Has no yield before yield break, so the placeholder is created in full during the
        /// StartCoroutine call.
        /// </summary>
        IEnumerator DisplayIncomingMessage(IngameMessageView currentMessageView, bool leftSide)
        {
            currentIncomingMessageView = Instantiate(leftSide ? incomingViewTemplateLeft : incomingViewTempalteRight);
            currentIncomingMessageView.transform.SetParent(listViewRoot, false);
            currentIncomingMessageView.GetComponentInChildren<Button>().onClick.AddListener(currentMessageView.Dismiss);

            yield break;
        }

        /// <summary>
        /// The string argument is ignored; the event only enables closing.
        /// </summary>
        void HideMessage(string message)
        {
            SetClosingEnabled(true);
        }

        /// <summary>
        /// The parameter shadows the field of the same name, so this.OnPopupClosed is the stored
        /// delegate. A null callback leaves the queued callbacks unchanged.
        /// </summary>
        public void SetClosingEnabled(bool val, System.Action OnPopupClosed = null)
        {
            if (OnPopupClosed != null)
                this.OnPopupClosed += OnPopupClosed;

            visualCloseButton.gameObject.SetActive(val);

            foreach (var closeButton in closeButtons)
            {
                closeButton.enabled = val;
                closeButton.onClick.AddListener(Close);
            }
        }

        /// <summary>
        /// Acts only when the state changes. Enabling replaces every listener with SkipMessage, so
        /// repeated enables never stack handlers.
        /// </summary>
        public void SetSkippingEnabled(bool val)
        {
            bool isActive = skipMessageButton.gameObject.activeSelf;

            if (isActive != val)
            {
                skipMessageButton.gameObject.SetActive(val);

                if (val)
                {
                    skipMessageButton.onClick.RemoveAllListeners();
                    skipMessageButton.onClick.AddListener(SkipMessage);
                }
            }
        }
    }
}
