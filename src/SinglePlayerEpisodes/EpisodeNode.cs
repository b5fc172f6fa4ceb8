using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    /// <summary>
    /// A base step of an episode sequence. It stays inactive after Init until Activate is called.
    /// IsFinished tells the sequence when to move on.
    /// </summary>
    public class EpisodeNode : MonoBehaviour
    {
        public enum LaunchMode
        {
            Resume, // Restores to current map state
            FirstLaunch, // Launches tutorial episode 1 from the beginning
            Continue, // Proceeds to next episode
            Setup, // Called when restoring episode save data
            Restore // In order to continue past the Setup phase, needs some data to be restored to function in following episodes
        }

        public int episodeIndex { get; private set; }
        public int nodeIndex { get; private set; }

        protected float activationTime = 0.0f;

        public virtual void Init(int episodeIndex, int nodeIndex)
        {
            this.episodeIndex = episodeIndex;
            this.nodeIndex = nodeIndex;

            gameObject.SetActive(false);
        }

        public virtual void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            // Time.fixedTime is recorded so that subclasses such as WaitNode can measure how long
            // the node has been active.
            activationTime = Time.fixedTime;
            gameObject.SetActive(true);
        }

        public virtual bool IsFinished()
        {
            return false;
        }

        public virtual void AfterFinished()
        {
        }

        /// <summary>
        /// Returns null when there is no EpisodeHandler parent or it has no map. Subclasses that
        /// use hero directly assume both exist.
        /// </summary>
        public MapHero hero
        {
            get
            {
                EpisodeHandler episodeHandler = transform.GetComponentInParent<EpisodeHandler>();
                if (episodeHandler != null && episodeHandler.map != null)
                {
                    return episodeHandler.map.hero;
                }
                return null;
            }
        }

        public EpisodeHandler handler
        {
            get
            {
                EpisodeHandler episodeHandler = transform.GetComponentInParent<EpisodeHandler>();
                return episodeHandler;
            }
        }
    }
}
