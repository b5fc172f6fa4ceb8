/*
 * Holds episode progress until a named message passes through Messenger's send callback after this
 * node is activated. It subscribes while its object is enabled, ignores messages that arrive
 * before Activate, and sets ended once the matching message arrives.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    public class WaitForMessageNode : EpisodeNode
    {
        public bool onlyIfTutorialEnabled = true;
        public string message = "TutorialUnlockEpisode1";

        private bool active = false;
        private bool ended = false;


        private void OnEnable()
        {
            Messenger.OnMessageSentMetaCallbacks += MessageReceived;
        }

        private void MessageReceived(string eventName)
        {
            if (active)
            {
                if (eventName == message)
                {
                    ended = true;
                }
            }
        }

        private void OnDisable()
        {
            Messenger.OnMessageSentMetaCallbacks -= MessageReceived;
        }

        public override void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            base.Activate(episodeLaunchMode);
            active = true;
        }

        public override bool IsFinished()
        {
            // With onlyIfTutorialEnabled set and tutorials turned off, the node passes without
            // waiting.
            if (onlyIfTutorialEnabled && !TutorialManager.Instance.tutorialEnabled)
            {
                return true;
            }

            if (ended)
            {
                return true;
            }
            return false;
        }
    }
}
