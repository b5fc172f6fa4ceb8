/*
 * Adds one screen-edge indicator, built from indicatorViewTemplate, that points at the active
 * episode's revealed node, handing it to the MapIndicatorManager singleton.
 */
using UnityEngine;
using PrivoTro.DragonFire.SinglePlayerEpisodes;

namespace PrivoTro.DragonFire
{
    public class CurrentLevelMapIndicator : MonoBehaviour
    {
        public MapIndicatorView indicatorViewTemplate;

        void Start()
        {
            done = AssignCurrentNode();
        }
        
        /// <summary>
        /// Start and Update keep retrying until both the node and the manager exist; once
        /// AssignCurrentNode returns true, done stays true, so the indicator is added only once.
        /// </summary>
        bool done = false;
        void Update()
        {
            if (!done)
                done = AssignCurrentNode();
        }

        bool AssignCurrentNode()
        {
            EpisodeNode node = MapManager.Instance.episodeHandler.GetActiveEpisodeRevealedNode();
            if (node != null && SingletonMonoBehaviour<MapIndicatorManager>.Instance != null)
            {
                MapIndicatorManager.Indicator indicator = new MapIndicatorManager.Indicator();
                indicator.target = node.gameObject;
                indicator.indicatorTemplate = indicatorViewTemplate;
                SingletonMonoBehaviour<MapIndicatorManager>.Instance.AddIndicator(indicator);
                return true;
            }

            return false;
        }
    }
}
