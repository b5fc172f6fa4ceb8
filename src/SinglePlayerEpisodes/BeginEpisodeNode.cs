/*
 * An episode node that, when activated, asks its parent EpisodeHandler to continue the set episode
 * with the same launch mode, and finishes at once.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    public class BeginEpisodeNode : EpisodeNode
    {
        public int episode;

        public override void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            base.Activate(episodeLaunchMode);

            GetComponentInParent<EpisodeHandler>().ContinueEpisode(episode, episodeLaunchMode);
        }

        public override bool IsFinished()
        {
            return true;
        }
    }
}
