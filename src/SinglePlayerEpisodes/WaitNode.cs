/*
 * Finishes once more than waitTime seconds of fixed time have passed since activation; activated
 * at 2.0 with waitTime 1, it finishes after 3.0.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    public class WaitNode : EpisodeNode
    {
        public float waitTime = 1f;

        public override void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            base.Activate(episodeLaunchMode);
        }

        public override bool IsFinished()
        {
            if (Time.fixedTime - activationTime > waitTime)
            {
                return true;
            }

            return false;
        }
    }
}
