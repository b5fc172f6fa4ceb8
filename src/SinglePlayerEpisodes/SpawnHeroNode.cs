/*
 * Moves the map hero to the active episode's revealed node, passing whether the map is outside
 * episode view, and finishes immediately.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    public class SpawnHeroNode : EpisodeNode
    {
        public override void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            Vector3 pos = MapManager.Instance.episodeHandler.GetActiveEpisodeRevealedNode().transform.position;
            base.Activate(episodeLaunchMode);

            // If not in episode view, instantly place hero to it's location
            hero.SetPositionTo(pos, MapManager.Instance.currentMode != MapMode.EpisodeView);
        }

        public override bool IsFinished()
        {
            return true;
        }
    }
}
