/*
 * Sends the map hero toward this node's position flattened to y = 0, and finishes once the hero no
 * longer reports walking toward a target.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    public class MoveHeroNode : EpisodeNode
    {
        public override void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            base.Activate(episodeLaunchMode);

            Vector3 pos = transform.position;
            pos.y = 0;
            hero.SetPositionTo(pos, true);
        }

        public override bool IsFinished()
        {
            return !hero.IsWalkingTowardsTarget;
        }
    }
}
