/*
 * Represents a card at runtime, built from a read-only config. The constructor gives each card its
 * own mutable character stats, cloned powers and a tech tree applied at level 0. Reset restores
 * stats and power modifiers from the config and clears the cached description. The star level
 * comes from the tech tree and drives evolve requirements, costs and experience through the tech
 * tree settings. During a battle, the card maps each power's unique id to a simulated active power
 * in the battlefield's power handler; ClearBattleData and RemovePowerUniqueId discard these
 * mappings.
 */
using FullSerializer;
using PrivoTro.DragonFire.PowerSystem;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Card in it's current state. Includes dynamic data.
    /// </summary>
    [System.Serializable]
    public class Card
    {
        public readonly CardConfig config;

        /// <summary>
        /// Gets or sets the experience of the card.
        /// </summary>
        public Experience exp;

        #region ReadonlyData
        public readonly TechTree techTree;

        public readonly MutableCharacterConfig characterConfig;
        #endregion

        private string _description;

        #region RuntimeData

        /// <summary>
        /// Adds foil styling to the card.
        /// </summary>
        public bool foiled = true;

        /// <summary>
        /// Current powers of the card. 
        /// </summary>
        public readonly List<Power> powers = new List<Power>();

        /// <summary>
        /// Maps a power's uniqueId to the id of the simulated active power created for it in the
        /// current battle; see GetPowerUniqueId.
        /// </summary>
        private Dictionary<string, int> powersIds = new Dictionary<string, int>();

        #endregion

        public Card(CardConfig config)
        {
            this.config = config;
            this.exp = new Experience(config.rarityLevel);
            // A new card counts as one copy owned.
            this.duplicateCount = 1;

            if (config.CharacterConfig != null)
            {
                this.characterConfig = new MutableCharacterConfig();
                // Stats start from the config's values. characterConfig stays null for configs
                // without a character, and that null is what isCharacter tests.
                this.characterConfig.Reset(config.CharacterConfig);
            }

            if (config.powers != null)
            {
                powers.Clear();

                for (int n = 0; n < config.powers.Count; ++n)
                {
                    // Powers are built index for index from config.powers, and Reset relies on
                    // that alignment when it restores modifiers.
                    powers.Add(config.powers[n].ShallowClone());
                }
            }

            if (this.config.TechTreeConfig != null)
            {
                this.techTree = new TechTree(this.config.TechTreeConfig, this);
                // Applies tech tree level 0 so the card starts in its base tech tree state.
                this.techTree.Apply(0);
            }
        }

        public int starLevel
        {
            get
            {
                if (techTree != null)
                    return techTree.starLevel;

                return 0;
            }
        }

        public int duplicateCount { get; set; }       // Count of duplicate cards the player own.
        public int extraStickers { get; set; }
        public int extraDamage { get; set; }
        public int extraHealth { get; set; }

        public bool isCharacter { get { return characterConfig != null; } }

        /// <summary>
        /// Fixed at 6; a starLevel equal to this counts as fully evolved.
        /// </summary>
        public int maxLevel { get { return 6; } }
        public bool hasMaxStarLevel()
        {
            // A card without a tech tree counts as maxed, so it never evolves.
            return techTree == null || starLevel == maxLevel;
        }

        public void AddDuplicates(int amount)
        {
            duplicateCount += amount;
        }

        public void AddDuplicate()
        {
            duplicateCount++;
        }

        public int duplicatesForEvolving
        {
            get
            {
                if (hasMaxStarLevel())
                {
                    // int.MaxValue keeps the duplicateCount >= requirement check false, so a maxed
                    // card is never upgradeable.
                    return int.MaxValue;
                }

                return Singleton<TechTreeSettings>.Instance.EvolveDuplicates(config.rarityLevel, starLevel);
            }
        }

        public List<ItemPile> costForEvolving
        {
            get
            {
                // Unlike duplicatesForEvolving, this has no special case for maxed cards.
                return Singleton<TechTreeSettings>.Instance.EvolveCost(config.rarityLevel, starLevel);
            }
        }

        public float evolveProgress
        {
            get
            {
                // Fraction of the needed duplicates: 3 owned of 4 needed gives 0.75, and any
                // surplus clamps to 1. Maxed cards always report 1.
                return !hasMaxStarLevel() ? Mathf.Clamp01((float)duplicateCount / (float)duplicatesForEvolving) : 1.0f;
            }
        }

        public int ClampDuplicates(int duplicateCount)
        {
            // At star level 5, one step below the max, owned duplicates are capped at what the
            // final evolve needs. At other levels, only negative counts are raised to 0.
            if (this.starLevel == maxLevel - 1)
            {
                return Mathf.Clamp(duplicateCount, 0, duplicatesForEvolving);
            }
            else
            {
                return Mathf.Clamp(duplicateCount, 0, duplicateCount);
            }
        }

        public bool upgradeable
        {
            get
            {
                // For example, 4 duplicates against a requirement of 4 is upgradeable; 3 is not.
                return !hasMaxStarLevel() && duplicateCount >= duplicatesForEvolving;
            }
        }

        /// <summary>
        /// Resets dynamic card state back to the initial configuration.
        /// </summary>
        public void Reset()
        {
            // Clearing the cache makes the next read of description rebuild it from the restored
            // values.
            _description = null;

            if (characterConfig != null)
                characterConfig.Reset(config.CharacterConfig);

            for (int i = 0; i < powers.Count; i++)
            {
                Power power = powers[i];
                // Replaces this card's modifier values with those of the config power at the same
                // index, dropping anything added since.
                power.powerModifersNamedValues.Clear();
                power.powerModifersNamedValues.AddRange(config.powers[i].powerModifersNamedValues);
            }
        }

        public void ApplyPlayerLevelToHero(MetaPlayer metaPlayer)
        {
            if (metaPlayer != null)
            {
                // Reset runs first so the level bonuses below replace earlier ones instead of
                // stacking on repeated calls.
                Reset();

                // hero might not be card with id 1 ever in the future
                if (this.config.Id != 1)
                {
                    // Only logs; the bonus is still applied to this card.
                    Debug.LogError("Adding player level to non hero card");
                }

                int currentLevel = metaPlayer.Level;
                int totalHealthForLevel = PlayerConfig.experienceConfig.GetTotalPlayerUpgradeAmount(
                        ExperienceConfig.PlayerExperienceLevel.Stat.Health, currentLevel);

                int totalDamageForLevel = PlayerConfig.experienceConfig.GetTotalPlayerUpgradeAmount(
                        ExperienceConfig.PlayerExperienceLevel.Stat.Damage, currentLevel);


                // characterConfig must be non-null here. The totals for the player's current level
                // are added to the freshly reset stats.
                this.characterConfig.health.Add(totalHealthForLevel);
                this.characterConfig.damage.Add(totalDamageForLevel);
            }
        }

        public int GetActionExperience(ExperienceConfig.PlayerRewardAction action)
        {
            switch (action)
            {
                case ExperienceConfig.PlayerRewardAction.PlaceSticker:
                    {
                        return Singleton<TechTreeSettings>.Instance.StickerExperience(config.rarityLevel, starLevel);
                    }

                case ExperienceConfig.PlayerRewardAction.StarLevelCard:
                    {
                        return Singleton<TechTreeSettings>.Instance.EvolveExperience(config.rarityLevel, starLevel);
                    }
            }

            // Actions other than placing a sticker or starring a card grant no experience.
            return 0;
        }

        public void ApplyOverrides(fsData json)
        {

        }

        public string characterName { get { return config.characterName; } }
        public string description
        {
            get
            {
                // Built once and cached. Later changes to powers or lock state do not show until
                // Reset clears the cache.
                if (_description == null)
                {
                    if (this.hasPowerEnabled)
                    {
                        string cardDescriptionTxt = LocalizationManager.Instance.GetCardDescriptionText(config);
                        // The localized text is filled in with card values through the config's
                        // variables.
                        _description = config.variables.Interpolate(cardDescriptionTxt, this);
                    }
                    else
                    {
                        _description = LocalizationManager.Instance.GetText("DF_CARD_SUPERPOWER_LOCKED");
                    }
                }
                return _description;
            }
        }

        public bool hasDescription
        {
            get { return LocalizationManager.Instance.HasCardDescriptionText(config); }
        }

        public CardStats variables
        {
            get
            {
                // Returns a newly constructed CardStats on every read; nothing is kept between
                // reads.
                return new CardStats();
            }
        }

        public bool isFlying
        {
            get
            {
                return config.CharacterConfig != null && config.CharacterConfig.Tags != null && config.CharacterConfig.Tags.Contains("Flying");
            }
        }

        public bool hasPowerEnabled {
            get {
                if (powers != null) {
                    foreach (Power power in powers) {
                        // A single power locked by the tech tree makes this false; a card with no
                        // powers counts as enabled.
                        if (power.lockedByTechTree) {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        public void GetNamedValues(Dictionary<string, object> namedValues)
        {
            for (int i = 0; i < powers.Count; ++i)
            {
                Power power = powers[i];

                foreach (var pair in power.powerModifersNamedValues)
                {                    
                    // Later powers overwrite earlier values for a repeated key, and any caller
                    // entry with the same key is replaced.
                    namedValues[pair.Key] = pair.Value;
                }
            }
        }

        public int GetPowerUniqueId(Power power)
        {
            int uniqueId = 0;
            // Requires an active battlefield, because the power handler comes from
            // BattleField.Instance.
            PowerHandler powerHandler = BattleField.Instance.handler.Logic.powerHandler;

            if (!powersIds.TryGetValue(power.uniqueId, out uniqueId))
            {
                // First request for this power: creates a simulated active power and remembers its
                // id.
                uniqueId = powerHandler.CreateSimulatedActivePower(power);
                powersIds[power.uniqueId] = uniqueId;
            }
            else
            {
                ActivePowerData activePowerData = powerHandler.GetActivePowerData(uniqueId);

                // A cached id is reused only while its active power still exists and is not
                // processed. Otherwise a new simulated power replaces it.
                if (activePowerData == null || activePowerData.processed)
                {
                    uniqueId = powerHandler.CreateSimulatedActivePower(power);
                    powersIds[power.uniqueId] = uniqueId;
                }
            }

            return uniqueId;
        }

        public Power GetPowerOfType(TriggerType type)
        {
            foreach (var power in powers)
            {
                if (power.triggerType == type)
                {
                    // Returns the first power with this trigger type, or null when none matches.
                    return power;
                }
            }
            return null;
        }

        public void ClearBattleData()
        {
            // Drops every cached active-power id, so the next requests create new simulated
            // powers.
            this.powersIds.Clear();
        }

        public void RemovePowerUniqueId(Power power)
        {
            powersIds.Remove(power.uniqueId);
        }

        /// <summary>
        /// Used in rules checking, do not use for game logic.
        /// </summary>
        public bool HasTag(string tag)
        {
            // Cards without a character config or without tags have no tags.
            if (config.CharacterConfig == null || config.CharacterConfig.Tags == null)
                return false;

            return config.CharacterConfig.Tags.Contains(tag);
        }
    }
}
