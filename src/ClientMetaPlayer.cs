/*
 * Client-side player state built on MetaPlayer. FromJSON rebuilds the inventory and game values
 * from the saved payload. Currencies, experience, the active deck index and the active episode are
 * then read and written through those two objects, so every property that touches them needs
 * FromJSON to have run first. Decks live in the inherited _decks map, keyed by index. Init hooks
 * the card selection messages, which edit the active deck and broadcast PlayerHandChanged. Episode
 * progress sits in EpisodeNodeMetaData, one container per begun episode, whose node flags raise
 * syncOnline whenever they change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;


namespace PrivoTro.DragonFire
{

    public class ClientMetaPlayer : MetaPlayer
    {
        public const int DeckSize = 10;
        public Inventory inventory { get; private set; }
        public GameValues gameValues { get; private set; }
        public TutorialStatus tutorialStatus { get; private set; }
        public IngameMessages ingameMessages { get; private set; }

        public int SoftCurrency
        {
            get { return inventory.GetItemAmount(ItemId.SoftCurrency); }
        }

        public int HardCurrency
        {
            get { return inventory.GetItemAmount(ItemId.HardCurrency); }
        }

        public override int Experience
        {
            get { return inventory.GetItemAmount(ItemId.PlayerXP); }
            set { inventory.SetItemAmount(ItemId.PlayerXP, value); }
        }

        public int remainingCap
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Reading Deck when no list exists for ActiveDeckIndex stores a new empty one, so a read
        /// alone adds a key to Decks and raises DecksAmount. The list returned is the stored one,
        /// so Add and Remove on it change the deck itself.
        /// </summary>
        public override List<Card> Deck
        {
            get { 
                List<Card> activeDeck;
                if (!_decks.TryGetValue (ActiveDeckIndex, out activeDeck)) {
                    _decks[ActiveDeckIndex] = new List<Card>();
                }
                return _decks[ActiveDeckIndex];
            }
        }

        public IEnumerable<int> Decks
        {
            get { return _decks.Keys; }
        }

        public int DecksAmount
        {
            get { return _decks.Count; }
        }

        /// <summary>
        /// Kept in gameValues, so it reads as 0 until set, and each set broadcasts
        /// GameValueChanged.
        /// </summary>
        public int ActiveDeckIndex
        {
            get { return gameValues.GetValue(GameValueId.ActiveDeckIndex); }
            set { gameValues.SetValue(GameValueId.ActiveDeckIndex, value); }
        }
        /// <summary>
        /// Level is read before and after the new total is written, and PlayerLevelUp fires only if
        /// it rose and sendSignal is true. For example, with 90 XP and exp 20 the total is 110; if
        /// that moves Level from 1 to 2, the broadcast carries 2. XP cannot go below zero, because
        /// the Experience setter goes through SetItemAmount, which removes at most what is held.
        /// </summary>
        public void AddExperience (Card card, int exp, bool sendSignal = true)
        {
            int originalLevel = this.Level;
            int newTotalXP = this.Experience + exp;
            UpdateCollectedExperience(newTotalXP);

            this.Experience = newTotalXP;
            int newLevel = this.Level;

            if (originalLevel < newLevel && sendSignal)
                Messenger<int>.Broadcast("PlayerLevelUp", newLevel);
        }


        public int ActiveEpisode
        {
            get { return gameValues.GetValue(GameValueId.ActiveEpisode); }
            set { gameValues.SetValue(GameValueId.ActiveEpisode, value); }
        }

        public Dictionary<int, EpisodeMetaDataContainer> EpisodeNodeMetaData { get; private set; }

        /// <summary>
        /// The level id is mapped to its episode through LevelConfigs. An episode that was never
        /// begun returns 0, while a begun one starts at 1 from its container's default, so 0 means
        /// "not started".
        /// </summary>
        public int GetEpisodeStarLevel(int levelId)
        {
            int episodeId = LevelConfigs.GetLevelForId(levelId).episodeIndex;
            EpisodeMetaDataContainer container = null;

            if (EpisodeNodeMetaData.TryGetValue(episodeId, out container))
                return container.starLevel;
            else
                return 0;
        }

        /// <summary>
        /// An episode with no data yet gets a fresh container; one already started keeps its star
        /// level and node progress.
        /// </summary>
        public void BeginEpisode(int index)
        {
            // Set on every call, even for an episode already begun, so GameValueChanged is
            // broadcast each time.
            ActiveEpisode = index;

            if (!EpisodeNodeMetaData.ContainsKey(index))
            {
                //this event should only log episodes that havent been started before, so that we dont have extra calls
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerEpisodeUnlockedEvent(index);
                
                var newData = new EpisodeMetaDataContainer();
                EpisodeNodeMetaData[index] = newData;
            }
        }
        
        /// <summary>
        /// The base data is loaded first. The payload must hold "Items" and "Values" entries.
        /// </summary>
        public override void FromJSON(FullSerializer.fsData json)
        {
            base.FromJSON(json);

            var payload = json.AsDictionary;
            var itemsJson = payload["Items"];
            var valuesJson = payload["Values"];

            // Fresh Inventory and GameValues objects replace any earlier ones, so code still
            // holding the old instances no longer sees updates. Inventory.FromJSON adds each item
            // through Add, so loading broadcasts ItemReceived for every item.
            inventory = new Inventory();
            inventory.FromJSON(itemsJson);

            gameValues = new GameValues();
            gameValues.FromJSON(valuesJson);
            
            ingameMessages = new IngameMessages();
            tutorialStatus = new TutorialStatus();
            // Episode progress starts empty, and ActiveEpisode is forced to 1 here, overriding any
            // value loaded from "Values".
            EpisodeNodeMetaData = new Dictionary<int, EpisodeMetaDataContainer>();
            ActiveEpisode = 1;
            
            // Writes the loaded XP back through the Experience setter.
            UpdateCollectedExperience(Experience);

            // Cheats are applied last, after all state exists, and only in debug builds or when
            // cheats are enabled.
            if(Debug.isDebugBuild || AutoBuilderVersion.EnableCheats) {
                CheatSceneHandler.ApplyCheats();
            }
        }

        /// <summary>
        /// A negative argument, which is the default -1, keeps the current XP and rewrites it. Any
        /// value of 0 or more replaces it, so 50 sets XP to 50.
        /// </summary>
        public void UpdateCollectedExperience(int newExp = -1)
        {
            Experience = newExp >= 0 ? newExp : Experience;
        }

        /// <summary>
        /// The handlers use Deck, which reads gameValues, so this must be called after FromJSON.
        /// </summary>
        public void Init()
        {
            Messenger<Card>.AddListener("CardSelected", CardSelected);
            Messenger<Card>.AddListener("CardDeselected", CardDeselected);
        }

        /// <summary>
        /// Sets every owned card's per-match play count back to zero.
        /// </summary>
        public void StartMatch()
        {
            foreach (Card card in Cards)
            {
                card.exp.session.ResetMatchExperience();
            }
        }

        #region Private methods

        /// <summary>
        /// A card is added only while the active deck holds fewer than PlayerConfig.DeckSize cards.
        /// For example, with a limit of 10 and 10 cards held, CardSelectionFailed is broadcast with
        /// the card instead.
        /// </summary>
        private void CardSelected(Card card)
        {
            if (PlayerConfig.DeckSize > Deck.Count)
            {
                Deck.Add(card);
                Messenger<List<Card>>.Broadcast("PlayerHandChanged", Deck);
            }
            else
            {
                Messenger<Card>.Broadcast("CardSelectionFailed",card);
            }
        }

        private void CardDeselected(Card card)
        {

            // Remove drops the first matching entry and reports whether one was found. A card that
            // is not in the deck only logs its config NameKey.
            if (Deck.Remove(card))
                Messenger<List<Card>>.Broadcast("PlayerHandChanged", Deck);
            else
                Debug.LogError("Tried to remove a card from the hand when it wasn't there: " + card.config.NameKey);

        }
        
        
        /// <summary>
        /// Drops every episode container; ActiveEpisode is left as it is.
        /// </summary>
        public void ResetEpisodeMetaData(){
            EpisodeNodeMetaData.Clear();
        }

        #endregion

        /// <summary>
        /// Returns the highest begun episode counted as completed, or 0 when none is begun.
        /// </summary>
        public override int GetMaxEpisodeCompleted()
        {
            int maxEpisode = 0;
            if (EpisodeNodeMetaData != null && EpisodeNodeMetaData.Count > 0)
            {
                foreach (var entry in EpisodeNodeMetaData)
                {
                    // Episodes below the current best are skipped, since they cannot raise it.
                    int episode = entry.Key;
                    if (maxEpisode > episode)
                        continue;

                    LevelConfig[] levels = LevelConfigs.GetLevelConfigsForEpisode(episode);
                    bool allCompleted = true;
                    LevelMetaData metaData = null;
                    foreach (LevelConfig level in levels)
                    {
                        // A level with no entry in levelData does not count against completion;
                        // only a recorded level with zero or fewer completions does. For example,
                        // if episodes 1 and 2 are begun and one level of episode 2 is recorded
                        // with 0 completions, the result is 1.
                        if (levelData.TryGetValue(level.IntId, out metaData) && metaData.amountLevelCompleted <= 0)
                        {
                            allCompleted = false;
                            break;
                        }
                    }

                    if (allCompleted && episode > maxEpisode)
                        maxEpisode = episode;
                }
            }
            return maxEpisode;
        }

        /// <summary>
        /// Each deck slot is swapped for the instance FindCard returns for the same config id, so
        /// decks point at the current Card objects. Slots with no match found are left unchanged.
        /// </summary>
        public void UpdateDeckReferences()
        {
            foreach (var deck in _decks)
            {
                for (int i = 0; i < deck.Value.Count; i++)
                {
                    Card card = FindCard(deck.Value[i].config.Id);
                    if (card != null && !ReferenceEquals(card, deck.Value[i]))
                        deck.Value[i] = card;
                }
            }
        }
        
        /// <summary>
        /// Per-episode progress: starLevel starts at 1, and nodeData maps each node index to its
        /// flags.
        /// </summary>
        public class EpisodeMetaDataContainer{
            public int starLevel = 1;
            public bool starLevelUpdated;
            public Dictionary<int, NodeData> nodeData;
            
            public EpisodeMetaDataContainer(){
                nodeData = new Dictionary<int, NodeData>();
            }

            /// <summary>
            /// A node with no entry reports false.
            /// </summary>
            public bool IsNodeStarted(int index){
                if (!nodeData.ContainsKey(index))
                {
                    // In debug or cheat builds, when the UNLOCK_ALL_LEVELS pref is above 0, a
                    // started and completed entry is inserted, so the first call still returns
                    // false but later calls return true. Its setters also mark it syncOnline.
                    if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
                    {
                        if (PlayerPrefs.GetInt("UNLOCK_ALL_LEVELS") > 0)
                            nodeData.Add(index, new NodeData(){started = true, completed = true});
                    }
                    return false;
                }
                else
                    return nodeData[index].started;
            }


            /// <summary>
            /// Node flags whose setters record any real change in syncOnline; nothing here clears
            /// that flag.
            /// </summary>
            public class NodeData{
                private bool nodeStarted;
                private bool nodeCompleted;
                public bool syncOnline;

                /// <summary>
                /// Under the same debug-or-cheat condition with UNLOCK_ALL_LEVELS above 0, this
                /// reports true whatever is stored; the same holds for completed.
                /// </summary>
                public bool started {
                    get { 
                        if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
                        {
                            if (PlayerPrefs.GetInt("UNLOCK_ALL_LEVELS") > 0)
                                return true;
                        }
                        return nodeStarted;

                    }
                    set { nodeStarted = compareBoolValue(nodeStarted, value); }
                }
                public bool completed { 
                    get {
                        if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
                        {
                            if (PlayerPrefs.GetInt("UNLOCK_ALL_LEVELS") > 0)
                                return true;
                        }
                        return nodeCompleted;
                        
                    }
                    set { nodeCompleted = compareBoolValue(nodeCompleted, value); }
                }

                /// <summary>
                /// Returns newValue unchanged and sets syncOnline only when it differs from
                /// oldValue, so writing the same value leaves the flag as it was.
                /// </summary>
                private bool compareBoolValue(bool oldValue, bool newValue){
                    if (oldValue != newValue)
                        syncOnline = true;
                    return newValue;
                }
            }
        }

    }

}
