/*
 * On Init, binds the LevelSlot found among its children to the node's levelId, episode and node
 * indices. On activation it hands the slot those values plus the node itself; with no child slot,
 * activation does only the base step. It finishes immediately.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    public class RevealLevelNode : EpisodeNode, ILevelRouteNode
    {
        public string levelId;

        public override void Init(int episodeIndex, int nodeIndex)
        {
            base.Init(episodeIndex, nodeIndex);

            LevelSlot level = GetComponentInChildren<LevelSlot>();
            if (level != null)
            {
                level.Init(levelId, episodeIndex, nodeIndex);
            }
        }

        public override void Activate(EpisodeNode.LaunchMode episodeLaunchMode)
        {
            base.Activate(episodeLaunchMode);

            LevelSlot level = GetComponentInChildren<LevelSlot>();
            if (level == null)
            {
                return;
            }

            level.Activate(levelId, episodeIndex, nodeIndex, this);
        }

        public override bool IsFinished()
        {
            return true;
        }
    }
}
