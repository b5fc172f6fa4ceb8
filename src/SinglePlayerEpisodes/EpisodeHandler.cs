using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire.SinglePlayerEpisodes
{
    /// <summary>
    /// Runs the single player story on the map. Each direct child is an episode (the first child is
    /// episode 1) whose children with an EpisodeNode are its steps, in order. A step is activated
    /// once the one before it is finished; started and finished steps are kept in the player's
    /// episode data, so a later visit restores the map to where the story stands.
    /// </summary>
    public class EpisodeHandler : MonoBehaviour
    {
        public MapManager map;

        public List<LevelSlot> levelSlots = new List<LevelSlot>();

        private List<List<EpisodeNode>> episodes = new List<List<EpisodeNode>>();

        /// <summary>
        /// Per episode, the slot of each level node in order: index k holds level k + 1.
        /// </summary>
        private List<List<LevelSlot>> episodeSlots = new List<List<LevelSlot>>();

        /// <summary>
        /// Per episode number, the index of the node it runs now; an episode not yet continued has
        /// no entry.
        /// </summary>
        private Dictionary<int, int> activeNodes = new Dictionary<int, int>();
        private Dictionary<int, EpisodeNode.LaunchMode> launchModes = new Dictionary<int, EpisodeNode.LaunchMode>();
        private bool continued;

        private void Awake()
        {
            // The route's levels are numbered here: the k-th level node of an episode is its
            // level k, which is how Episodes names the levels everywhere else.
            Dictionary<int, Dictionary<int, string>> levels = Singleton<Episodes>.Instance.levels;
            levels.Clear();

            foreach (Transform episodeRoot in transform)
            {
                int episodeIndex = episodes.Count + 1;
                List<EpisodeNode> nodes = new List<EpisodeNode>();
                List<LevelSlot> slots = new List<LevelSlot>();
                Dictionary<int, string> episodeLevels = new Dictionary<int, string>();
                foreach (Transform child in episodeRoot)
                {
                    EpisodeNode node = child.GetComponent<EpisodeNode>();
                    if (node == null)
                        continue;

                    node.Init(episodeIndex, nodes.Count);
                    nodes.Add(node);
                    RevealLevelNode levelNode = node as RevealLevelNode;
                    if (levelNode != null)
                    {
                        episodeLevels.Add(episodeLevels.Count + 1, levelNode.levelId);
                        // The node is inactive from Init on, so its slot is set up from here,
                        // which lets a level that isn't revealed yet be found and shown locked.
                        LevelSlot slot = levelNode.GetComponentInChildren<LevelSlot>(true);
                        if (slot != null)
                        {
                            slot.Init(levelNode.levelId, episodeIndex, levelNode.nodeIndex);
                        }
                        slots.Add(slot);
                    }
                }
                episodes.Add(nodes);
                episodeSlots.Add(slots);
                levels.Add(episodeIndex, episodeLevels);
            }

            levelSlots.Clear();
            levelSlots.AddRange(GetComponentsInChildren<LevelSlot>(true));
        }

        private void Update()
        {
            List<int> running = new List<int>(activeNodes.Keys);
            foreach (int episodeIndex in running)
            {
                EpisodeNode node = GetNode(episodeIndex, activeNodes[episodeIndex]);
                if (node != null && node.IsFinished())
                {
                    FinishNode(node);
                    Advance(episodeIndex);
                    UpdateLevelSlots();
                }
            }
        }

        /// <summary>
        /// Continues episode 1 and every episode the player has begun, each from its first step.
        /// Episodes already running are left as they are.
        /// </summary>
        public void ContinueAllReachedEpisodes(EpisodeNode.LaunchMode launchMode)
        {
            continued = true;
            for (int episodeIndex = 1; episodeIndex <= episodes.Count; episodeIndex++)
            {
                if (episodeIndex == 1 || ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeIndex))
                {
                    ContinueEpisode(episodeIndex, launchMode);
                }
            }
        }

        /// <summary>
        /// Begins the episode for the player when it has no data yet, then walks its steps: steps
        /// already finished are restored and passed, and the walk stops at the first step that
        /// isn't finished, which Update then watches.
        /// </summary>
        public void ContinueEpisode(int episodeIndex, EpisodeNode.LaunchMode launchMode)
        {
            continued = true;
            if (episodeIndex < 1 || episodeIndex > episodes.Count || activeNodes.ContainsKey(episodeIndex))
                return;

            if (!ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeIndex))
            {
                ClientMetaGame.MetaPlayer.BeginEpisode(episodeIndex);
            }

            activeNodes[episodeIndex] = -1;
            launchModes[episodeIndex] = launchMode;
            Advance(episodeIndex);
            UpdateLevelSlots();
        }

        private void Advance(int episodeIndex)
        {
            ClientMetaPlayer.EpisodeMetaDataContainer container = ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex];
            while (true)
            {
                int nodeIndex = activeNodes[episodeIndex] + 1;
                EpisodeNode node = GetNode(episodeIndex, nodeIndex);
                if (node == null)
                    return;

                activeNodes[episodeIndex] = nodeIndex;
                bool started = container.IsNodeStarted(nodeIndex);
                if (!started)
                {
                    container.nodeData[nodeIndex] = new ClientMetaPlayer.EpisodeMetaDataContainer.NodeData();
                    container.nodeData[nodeIndex].started = true;
                }
                node.Activate(launchModes[episodeIndex]);

                // A step the player already finished doesn't make them wait again.
                bool finishedBefore = started && container.nodeData[nodeIndex].completed;
                if (!finishedBefore && !node.IsFinished())
                    return;

                FinishNode(node);
            }
        }

        private void FinishNode(EpisodeNode node)
        {
            ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[node.episodeIndex].nodeData[node.nodeIndex].completed = true;
            node.AfterFinished();
        }

        private void UpdateLevelSlots()
        {
            // A slot's state depends on which level is the current one, which moves on as the
            // story goes.
            foreach (LevelSlot slot in levelSlots)
            {
                if (slot.node != null)
                {
                    slot.UpdateLevelState();
                }
            }
        }

        public EpisodeNode GetNode(int episodeIndex, int nodeIndex)
        {
            if (episodeIndex < 1 || episodeIndex > episodes.Count)
                return null;

            List<EpisodeNode> nodes = episodes[episodeIndex - 1];
            return nodeIndex >= 0 && nodeIndex < nodes.Count ? nodes[nodeIndex] : null;
        }

        /// <summary>
        /// The level node the story has reached last in the furthest running episode: the level
        /// the player plays next. Asking before the map has continued the story restores it first.
        /// </summary>
        public EpisodeNode GetActiveEpisodeRevealedNode()
        {
            if (!continued)
            {
                ContinueAllReachedEpisodes(EpisodeNode.LaunchMode.Resume);
            }

            for (int episodeIndex = episodes.Count; episodeIndex >= 1; episodeIndex--)
            {
                int activeNode;
                if (!activeNodes.TryGetValue(episodeIndex, out activeNode))
                    continue;

                for (int nodeIndex = activeNode; nodeIndex >= 0; nodeIndex--)
                {
                    EpisodeNode node = GetNode(episodeIndex, nodeIndex);
                    if (node is RevealLevelNode)
                        return node;
                }
            }
            return null;
        }

        /// <summary>
        /// The slot of level levelNumber (1-based) in the episode, or null.
        /// </summary>
        public LevelSlot GetLevelSlot(int episodeIndex, int levelNumber)
        {
            if (episodeIndex < 1 || episodeIndex > episodeSlots.Count)
                return null;

            List<LevelSlot> slots = episodeSlots[episodeIndex - 1];
            return levelNumber >= 1 && levelNumber <= slots.Count ? slots[levelNumber - 1] : null;
        }

        public List<LevelSlot> GetAllLevelSlots()
        {
            return levelSlots;
        }

        /// <summary>
        /// The level's number counted over all episodes, starting at 1; 0 for a node that isn't a
        /// level.
        /// </summary>
        public int GetLevelIndex(EpisodeNode node)
        {
            int levelNumber = GetLevelIndexInEpisode(node);
            return levelNumber > 0 ? Singleton<Episodes>.Instance.GetTotalLevelNumber(node.episodeIndex, levelNumber) : 0;
        }

        /// <summary>
        /// The level's number in its own episode, starting at 1; 0 for a node that isn't a level.
        /// </summary>
        public int GetLevelIndexInEpisode(EpisodeNode node)
        {
            RevealLevelNode levelNode = node as RevealLevelNode;
            if (levelNode == null)
                return 0;

            return Singleton<Episodes>.Instance.GetLevelNumberForLevelId(levelNode.levelId);
        }

        public Color GetThemeColor(LevelSlot slot)
        {
            return ThemeUtil.GetThemeColor(ThemeUtil.GetThemeFromEpisodeIndex(slot.episodeIndex));
        }

        /// <summary>
        /// Shows or hides the level slots of one episode, one after the other with the given delay,
        /// or all in the same frame when instant.
        /// </summary>
        public IEnumerator ShowEpisode(int episodeIndex, float delayBetweenSlots, bool show, bool instant)
        {
            if (episodeIndex < 1 || episodeIndex > episodeSlots.Count)
                yield break;

            foreach (LevelSlot slot in episodeSlots[episodeIndex - 1])
            {
                if (slot == null)
                    continue;

                slot.Show(show);
                if (!instant && delayBetweenSlots > 0f)
                {
                    yield return new WaitForSeconds(delayBetweenSlots);
                }
            }
        }
    }
}
