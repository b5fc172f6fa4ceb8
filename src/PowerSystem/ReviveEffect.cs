/*
 * Brings back units from the battle logic's list of recently died units by running one SpawnEffect
 * per chosen unit. Activation first evaluates Amount and filters the recent deaths, handing each
 * accepted entry to the logic's ReviveDeadUnit. It then evaluates Level and spawns every accepted
 * card. The constructor prepares shared spawnConfig and spawnParams dictionaries with the revived
 * setup bit and an amount of one, and SpawnUnits fills in the card, level and params before each
 * spawn. FilterSelection must run before SpawnUnits because it rebuilds the list SpawnUnits reads.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

namespace PrivoTro.DragonFire.PowerSystem
{
	public class ReviveEffect : Effect
	{
		static public Color reviveColor = ColorTool.ColorFromHex("A0A0A0FF");

        /// <summary>
        /// Holds the hash codes of each trimmed, comma-separated tag name, and a blank list leaves
        /// its set empty. For example, " fire, ice " stores the hashes of "fire" and "ice". Both
        /// sets are always created, so neither is null.
        /// </summary>
        private struct TagFilterData
        {
            public HashSet<int> includeTags;
            public HashSet<int> excludeTags;

            public TagFilterData(string includeTaglistAsCommaSeparatedString, string excludeTaglistAsCommaSeparatedString)
            {
                includeTags = new HashSet<int>();
                excludeTags = new HashSet<int>();

                if (includeTaglistAsCommaSeparatedString.Trim().Length > 0)
                {
                    string[] includeTagArray = includeTaglistAsCommaSeparatedString.Split(',');
                    foreach (string s in includeTagArray)
                    {
                        includeTags.Add(s.Trim().GetHashCode());
                    }
                }

                if (excludeTaglistAsCommaSeparatedString.Trim().Length > 0)
                {
                    string[] excludeTagArray = excludeTaglistAsCommaSeparatedString.Split(',');
                    foreach (string s in excludeTagArray)
                    {
                        excludeTags.Add(s.Trim().GetHashCode());
                    }
                }
            }
        }

		private Side side;
        private bool onSpot;
		private Expression reviveAmount;
		private Expression reviveLevel;
        private TagFilterData tagFilter;

		private CardStatConfigFormula amountVariable;
		private CardStatConfigFormula levelVariable;

		/// <summary>
		/// Rebuilt by each FilterSelection call and consumed by SpawnUnits.
		/// </summary>
		private List<ReviveData> unitsToRevive;

		/// <summary>
		/// Shared by every spawn of this effect; SpawnUnits overwrites CardId, Level and Params
		/// before building each SpawnEffect.
		/// </summary>
		private Dictionary<string, fsData> spawnConfig;
		private Dictionary<string, fsData> spawnParams;

		public struct ReviveData
		{
			public int cardId;
			public Vector3 diePosition;
		}

		public ReviveEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner) : base(config, data, owner)
		{
			Dictionary<string, fsData> prms = config["Params"].AsDictionary;

            reviveAmount = JSONUtils.ParseExpression("Amount", prms, "0");
			reviveLevel = JSONUtils.ParseExpression("Level", prms, "0");
			
            onSpot = JSONUtils.ParseBool("OnSpot", prms, false);
			side = JSONUtils.ParseEnum<Side>("Side", prms, Side.Both);
            
            string tags = JSONUtils.ParseString("Tags", prms, string.Empty);
            string excludeTags = JSONUtils.ParseString("ExcludeTags", prms, string.Empty);
            tagFilter = new TagFilterData(tags, excludeTags);

			spawnConfig = new Dictionary<string, fsData>();
			spawnConfig.Add("Type", new fsData("SpawnEffect"));

			spawnParams = new Dictionary<string, fsData>();
			spawnParams.Add("OnSpot", new fsData(onSpot));
			// Each revived unit gets its own SpawnEffect, so every spawn asks for exactly one
			// unit.
			spawnParams.Add("Amount", new fsData(1.ToString()));
			spawnParams.Add("SetupBitmask", new fsData((System.Int64)Unit.UnitSetupBitmask.Revived));

			amountVariable = CardStatConfigFormula.parse("Amount", prms, this);
			levelVariable = CardStatConfigFormula.parse("Level", prms, this);
		}

		protected override void Activate(Vector3 position)
		{
			if (logic.lastDiedUnits.Count == 0)
			{
				return;
			}
            
            UpdateConstants(reviveAmount);
            FilterSelection(logic.lastDiedUnits);

            UpdateConstants(reviveLevel);
            // The spawn level is one below the evaluated Level, floored at zero: Level 3 spawns at
            // 2, and Level 1 or 0 spawns at 0.
            int reviveLevelInt = Mathf.Max(reviveLevel.EvaluateInt() - 1, 0);

			SpawnUnits(reviveLevelInt);
		}

		private void FilterSelection(List<RecentlyDied> recentlyDiedUnits)
		{
			Team castTeam = (Team)NamedValues.GetNamedValueValue<int>(data.namedValues, NamedValues.CastTeam);
											   
			unitsToRevive = new List<ReviveData>();
			for (int i = 0; i < recentlyDiedUnits.Count; i++)
			{
                var recentlyDead = recentlyDiedUnits[i];
                Card card = logic.LocalPlayer.MetaPlayer.FindCard(recentlyDead.cardId);

                // Entries are checked in list order. The card must be found in the local player's
                // collection and pass the side, tag and double-character checks. Accepting stops
                // once the re-evaluated Amount is reached, so Amount 2 with five matches keeps
                // only the first two.
                if (card != null &&
                    !ShouldFilterOutSide(castTeam, recentlyDead.team) &&
                    !ShouldFilterOutTags(recentlyDead.tags) &&
                    HandDeck.DoubleCharacterCheck(card) &&
                    unitsToRevive.Count < reviveAmount.EvaluateInt())
				{
					var reviveData = new ReviveData();
					reviveData.cardId = recentlyDead.cardId;
					reviveData.diePosition = recentlyDead.position;
					unitsToRevive.Add(reviveData);
					logic.ReviveDeadUnit(recentlyDead);
				}
			}
		}

		private void SpawnUnits(int level)
		{
			for (int i = 0; i < unitsToRevive.Count; i++)
			{
				ReviveData reviveData = unitsToRevive[i];
				int cardId = CardConfigs.GetCardById(reviveData.cardId).Id;
				spawnParams["CardId"] = new fsData(cardId);
				spawnParams["Level"] = new fsData(level.ToString());
				spawnConfig["Params"] = new fsData(spawnParams);
				// Without OnSpot the spawn reuses this effect's data. With OnSpot a clone gets its
				// position targets replaced by the death position, leaving the original targets
				// intact.
				ActiveEffectData spawnData = data;
				if (onSpot)
				{
					spawnData = data.Clone();
					spawnData.targets.Clear(Selectable.Type.Position);
					spawnData.targets.Add(new Selectable(unitsToRevive[i].diePosition));
				}

				// SpawnEffect parses its parameters in its constructor, so rewriting the shared
				// dictionaries on the next pass does not change this spawn.
				SpawnEffect spawnEffect = new SpawnEffect(spawnConfig, spawnData, owner);
				spawnEffect.Activate(spawnData);
			}
		}

		private bool ShouldFilterOutSide(Team castTeam, Team team)
		{
			// A unit on the cast team counts as Friendly and any other as Enemy. Side.Both keeps
			// everything, while Side.Enemy, for example, drops units of the cast team.
			Side targetSide = team == castTeam ? Side.Friendly : Side.Enemy;
			return (side != Side.Both && targetSide != side);
		}

        /// <summary>
        /// Returns true to drop a unit. An empty include set requires nothing and an empty exclude
        /// set forbids nothing. Otherwise the unit must carry at least one include tag and none of
        /// the exclude tags, and a unit with null tags is kept. Example with include {fire} and
        /// exclude {boss}: {fire} is kept, while {fire, boss} and {ice} are dropped.
        /// </summary>
        private bool ShouldFilterOutTags(HashSet<int> tags)
        {
            if (tagFilter.includeTags == null && tagFilter.excludeTags == null)
            {
                return false; // no filtering
            }

            if (tags == null)
            {
                return false; // no tags
            }

            // Each stays null while its set is empty, becomes true when the unit carries a tag
            // from the set, and is false when the set has entries but none match.
            bool? includeNotHaveAnyIncludeTags = null;
            bool? includeNotHaveAnyExcludeTags = null;
            foreach (var includeTag in tagFilter.includeTags)
            {
                includeNotHaveAnyIncludeTags = false;
                if (tags.Contains(includeTag))
                {
                    includeNotHaveAnyIncludeTags = true;
                    break;
                }
            }

            foreach (var excludeTag in tagFilter.excludeTags)
            {
                includeNotHaveAnyExcludeTags = false;
                if (tags.Contains(excludeTag))
                {
                    includeNotHaveAnyExcludeTags = true;
                    break;
                }
            }

            if (includeNotHaveAnyIncludeTags.HasValue)
            {
                if (includeNotHaveAnyExcludeTags.HasValue)
                {
                    if (includeNotHaveAnyIncludeTags.Value == true && includeNotHaveAnyIncludeTags.HasValue == true)
                    {
                        if (!(includeNotHaveAnyExcludeTags.Value == true && includeNotHaveAnyExcludeTags.HasValue == true))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else if (includeNotHaveAnyIncludeTags.Value == true && includeNotHaveAnyIncludeTags.HasValue == true)
                {
                    return false;
                }
                return true;
            }
            else if (includeNotHaveAnyExcludeTags.HasValue)
            {
                if (includeNotHaveAnyExcludeTags.Value == true && includeNotHaveAnyExcludeTags.HasValue == true)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

		/// <summary>
		/// Exposes the Amount and Level formulas in addition to the base effect's stats.
		/// </summary>
		public override void GetPowerStats(CardStatConfigs cardVariables)
		{
			base.GetPowerStats(cardVariables);
			
			cardVariables.Add(amountVariable);
			cardVariables.Add(levelVariable);
		}
	}
}
