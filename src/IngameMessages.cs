using System.Collections;
using System.Collections.Generic;
using System.IO;
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Handles things related to ingame messages.
    /// </summary>
    public class IngameMessages
    {
        private const string assetBundle = "ingamemessages";

        public Dictionary<int, IngameMessageThread> messageThreads = new Dictionary<int, IngameMessageThread>();

        private bool messageThreadsReady = false;
        private bool currentlyDisplaying = false;
        private IngameMessageView.IngameMessageData displayedTooltip;

        public bool isIngameMessageActive;

        #region Foreign API

        /// <summary>
        /// Starts the bundle load and a coroutine that waits for it; thread data is not ready until
        /// that coroutine ends.
        /// </summary>
        public IngameMessages()
        {
            AssetManagement assets = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance;
            assets.AssetBundleManager.LoadAssetBundle(assetBundle, string.Empty, false);
            assets.StartCoroutine(LoadAllMessageThreadsFromBundle(assetBundle));


            Messenger.AddListener("OnMessageGroup", OnMessageGroupDisplay);
            Messenger.AddListener("OnMessageGroupEmpty", OnMessageGroupHide);
        }

        /// <summary>
        /// Runs on garbage collection, so the listeners stay registered until this object is
        /// collected.
        /// </summary>
        ~IngameMessages()
        {
            Messenger.RemoveListener("OnMessageGroup", OnMessageGroupDisplay);
            Messenger.RemoveListener("OnMessageGroupEmpty", OnMessageGroupHide);
        }
        
        /// <summary>
        /// Get the specific message thread by id.
        /// </summary>
        /// <param name="threadId">Thread identifier.</param>
        public IngameMessageThread GetMessageThread(int threadId)
        {
            IngameMessageThread answer;

            if (messageThreads.TryGetValue(threadId, out answer))
            {
                return answer;
            }

            answer = new IngameMessageThread();
            messageThreads.Add(threadId, answer);
            return answer;
        }

        #endregion

        #region Internal Mechanisms

        /// <summary>
        /// Loads the message thread definitions from a bundle.
        /// </summary>
        private IEnumerator LoadAllMessageThreadsFromBundle(string assetBundle)
        {
            AssetBundle bundle = null;

            // Polls once per frame until the bundle manager reports the bundle loaded; there is no
            // timeout.
            while (true)
            {
                if (OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.IsAssetBundleLoaded(assetBundle, false))
                {
                    break;
                }
                else
                {
                    yield return null;
                }
            }

            bundle = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.GetLoadedAssetBundle(assetBundle);

            List<TextAsset> jsons = new List<TextAsset>();

			// Assets are loaded by file name without extension, one at a time; assets that are not
			// text are skipped.
			foreach (string name in bundle.GetAllAssetNames()) {
				string key = Path.GetFileNameWithoutExtension(name);
                AssetBundleLoadAssetOperation operation = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.LoadAssetAsync(key, null);
                yield return operation;
                TextAsset asset = operation.GetAsset<TextAsset>(); 

			    if (asset != null)
                {
                    jsons.Add(asset);
                }
            }

            foreach (TextAsset json in jsons)
            {
                IngameMessageThread messageThread = IngameMessageThread.MessageThreadFromJson(json.text);

                // A thread id that is already present is replaced by the newly parsed thread, but
                // for messages whose ids match, the stored display time carries over and the
                // message is flagged as synced.
                if (!messageThreads.ContainsKey(messageThread.id))
                {
                    messageThreads.Add(messageThread.id, messageThread);
                }
                else
                {
                    //  preserve current time stamps, to ensure that certain
                    //  ingame messages don't need to appear again
                    IngameMessageThread oldThread = messageThreads[messageThread.id];
                    messageThreads[messageThread.id] = messageThread;

                    foreach (IngameMessage message in messageThread.messages)
                    {
                        IngameMessage oldMessage = oldThread.messages.Find(m => m.id == message.id);

                        if (oldMessage != null)
                        {
                            message.time = oldMessage.time;
                            message.hasBeenSynced = true;
                        }
                    }
                }
            }

            messageThreadsReady = true;
        }

        public void OnMessageGroupDisplay()
        {
            isIngameMessageActive = true;
        }

        public void OnMessageGroupHide()
        {
            isIngameMessageActive = false;
        }

        #endregion

        #region Display Messages

        /// <summary>
        /// Display a message thread starting from a specific message.
        /// </summary>
        /// <param name="threadId">Thread identifier.</param>
        /// <param name="messageId">Message identifier.</param>
        public void DisplayMessage(int threadId, int messageId)
        {
            // Both checks only log; the lookup below still runs and throws if the thread id is
            // missing.
            if (!messageThreadsReady)
            {
                Debug.LogError("Has not loaded the message data (yet).");
            }

            if (currentlyDisplaying)
            {
                Debug.LogWarning("Asked to show another message thread while the previous is still running");
            }

            // The thread is run from the shared GameManagers object, so it keeps going even if
            // this class is not a MonoBehaviour.
            IngameMessageThread messageThread = messageThreads[threadId];
            IngameMessage message = messageThread.GetMessageWithId(messageId);

            OnDemandSingletonMonoBehaviour<GameManagers>.Instance.StartCoroutine(
                TimedDisplayMessageSequences(messageThread, message)
            );
        }
        

		/// <summary>
		/// Determines whether this message is modal (which means blocking).
		/// </summary>
		/// <returns><c>true</c> if this instance is modal message the specified threadId messageId; otherwise, <c>false</c>.</returns>
		/// <param name="threadId">Thread identifier.</param>
		/// <param name="messageId">Message identifier.</param>
		public bool IsMessageModal(int threadId, int messageId)
		{
			// Only logs if data is not loaded yet; an unknown thread id still throws at the
			// lookup.
			if (!messageThreadsReady)
			{
				Debug.LogError("Has not loaded the message data (yet).");
			}

			IngameMessageThread messageThread = messageThreads[threadId];
			IngameMessage message = messageThread.GetMessageWithId(messageId);

			return message.forcedMessage;
		}

        /// <summary>
        /// Sequences the message display, starting at a specific message.
        /// </summary>
        private IEnumerator TimedDisplayMessageSequences(IngameMessageThread thread, IngameMessage message)
        {
            currentlyDisplaying = true;

            IngameMessage current = message;

            //  Display message in modal panel, like Memory dialogs
            if (message.forcedMessage)
            {
                Messenger.Broadcast("DisplayModalIngamePopup");
            }

            yield return current.PrepareAssets();

            SetMessageDisplayed(thread, current);

            // Stops when a message lacks playNext or the thread has no next message; in both cases
            // current is the last message shown.
            while (current.playNext)
            {
                //  go to next message
                IngameMessage next = thread.NextMessage(current);
                if (next == null)
                {
                    break;
                }

                //  prepare next for faster display later
                OnDemandSingletonMonoBehaviour<GameManagers>.Instance.StartCoroutine(next.PrepareAssets());

                //  wait until enough time since message display has passed
                //  AND that nothing is happening "on top" of us
                yield return WaitForReadyToProceed(current, next);
                // Also waits out tutorial transitions so the next message does not appear under
                // them.
                while (TutorialInputLock.transitioning)
                {
                    yield return null;
                }

                //  switch to next
                current = next;
                SetMessageDisplayed(thread, current);
            }

            //  Close the modal panel again
            if (message.forcedMessage)
            {
                Messenger.Broadcast("HideModalIngamePopup");
            }

            yield return WaitForReadyToProceed(current);
            HideMessage(current);

            OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.RequestWriteMessages(null, thread);

            currentlyDisplaying = false;
        }

        //  wait until enough time since message display has passed
        private IEnumerator WaitForReadyToProceed(IngameMessage current, IngameMessage next = null)
        {
            // Uses real time so the delay runs even while time scale is paused. A dismissal ends
            // both the delay and the audio wait.
            float waitUntil = Time.realtimeSinceStartup + current.delay;

            //  wait for timer or audio or dismiss to expire
            while (!current.dismissed &&
                   (current.audioPlaying || Time.realtimeSinceStartup < waitUntil))
            {
                yield return null;
            }

            //  ensure next is ready
            while (next != null && !next.audioReady)
            {
                yield return null;
            }
        }

        private IEnumerator WaitForManualDismiss(IngameMessage message)
        {
            while (!message.dismissed)
            {
                yield return null;
            }
        }

        private void SetMessageDisplayed(IngameMessageThread thread, IngameMessage message)
        {
            // Sets the display time in UTC; this value is what the server write and a bundle
            // reload keep.
            message.time = System.DateTime.UtcNow;

            Messenger<IngameMessage>.Broadcast("OnIngameMessageDisplayed", message);

            if (message.forcedMessage)
            {
                Messenger<IngameMessageView.IngameMessageData>.Broadcast(
                    "DisplayModalIngameMessage",
                    IngameMessageView.IngameMessageData.ForIngameMessage(thread, message)
                );
            }
            else
            {
                displayedTooltip = IngameMessageView.IngameMessageData.ForIngameMessage(thread, message);
                Messenger<TooltipManager.TooltipData>.Broadcast("DisplayTooltip", displayedTooltip);
            }

        }

        private void HideMessage(IngameMessage message)
        {
            if (message.forcedMessage)
            {
                Messenger<string>.Broadcast("HideModalIngameMessage", null);
            }
            else
            {
                // Passes the data object the tooltip was shown with, which the manager matches by
                // reference.
                Messenger<TooltipManager.TooltipData>.Broadcast("HideTooltip", displayedTooltip);
            }
        }

        #endregion
    }
}
