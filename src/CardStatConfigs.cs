/*
 * Builds and evaluates the stat definitions for one card config, keyed by stat name. The
 * constructor registers delegate-backed stats that read fields off a Card, depending on card type,
 * tech tree and powers; each power adds its own stats through Add. UpdateStats evaluates every
 * registered config into a CardStats set. The upgrade and simulation methods call it twice, once
 * with current values and once with the projected values of a rebuilt card. Interpolate uses a
 * current evaluation to fill {stat} placeholders in text.
 */
namespace PrivoTro.DragonFire
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;

	using UnityEngine;

	using PrivoTro.DragonFire.PowerSystem;

	public class CardStatConfigs : Dictionary<string, CardStatConfig>
	{
		/// <summary>
		/// Group 1 is an optional -, + or % sign, group 2 the stat name and group 3 an optional
		/// min/max suffix. Group 2 is lazy, so "{%DamageMin}" yields "%", "Damage" and "Min".
		/// </summary>
		private static readonly Regex interpolationRegex =
			new Regex(@"\{([-+%]?)([^}][^}]*?)(min|max)?\}", RegexOptions.IgnoreCase);

		public const string StarLevelStatName = "StarLevel";

		public const string ManaStatName = "Mana";

		public const string DamageStatName = "Damage";

		public const string HealthStatName = "Health";

		public const string SpeedStatName = "Speed";

		public const string AttackSpeedStatName = "AttackSpeed";

		public const string RangeStatName = "Range";

		public const string KnockbackPowerStatName = "KnockbackPower";

		public const string ChargedPowerRegenRateStatName = "ChargedPowerRegenRate";

		public const string PowerLocked = "PowerLocked";

		public const string NumberOfSummonedUnits = "PowerSummonAmount";

		public const string UpgradeLevel = "UpgradeLevel";

		public static readonly string[] BasicStats = new string[]
		{
			ManaStatName,
			StarLevelStatName,
			SpeedStatName,
			AttackSpeedStatName,
			RangeStatName,
			KnockbackPowerStatName,
			ChargedPowerRegenRateStatName,
		};

		private readonly CardConfig cardConfig;

		/// <summary>
		/// Maps a tech tree effect name to the formula stat whose formula uses it; filled by Add.
		/// </summary>
		public Dictionary<string, CardStatConfig> configs = new Dictionary<string, CardStatConfig>();

		public CardStatConfigs(CardConfig cardConfig)
		{
			this.cardConfig = cardConfig;

			// Mana and StarLevel are registered for every card type; the stats below need
			// character data.
			this.Add(new CardStatConfigDelegate(ManaStatName, false,
				(Card c, bool i) => c.config.ManaCost));
			this.Add(new CardStatConfigDelegate(StarLevelStatName,
				false, (Card c, bool i) => c.starLevel));

			if (cardConfig.Type == CardType.Character)
			{
				// Counts stickered tech tree slots plus one, so a card with no stickers reports
				// level 1.
				this.Add(new CardStatConfigDelegate(UpgradeLevel, true,
					(Card c, bool min) => c.techTree.GetNumStickeredSlots() + 1)
				{
					CreateStat = config => new CardStatUpgradeLevel(config)
				});

				// The casts to int truncate the configured min and max before they are returned as
				// floats.
				this.Add(new CardStatConfigDelegate(DamageStatName, true,
					(Card c, bool min) => min ? (float)(int)c.characterConfig.damage.min : (float)(int)c.characterConfig.damage.max));
				this.Add(new CardStatConfigDelegate(HealthStatName, true,
					(Card c, bool min) => min ? (float)(int)c.characterConfig.health.min : (float)(int)c.characterConfig.health.max));

				if (this.cardConfig.TechTreeConfig != null)
				{
					this.Add(new CardStatConfigDelegate(SpeedStatName,
						true, (Card c, bool min) => c.characterConfig.MaxVelocity)
					{
						visible = false
					});
					this.Add(new CardStatConfigDelegate(AttackSpeedStatName, true,
						(Card c, bool min) => c.characterConfig.timeInBetweenAttacks)
					{
						visible = false
					});
					this.Add(new CardStatConfigDelegate(RangeStatName, true,
						(Card c, bool min) => c.characterConfig.attackRange)
					{
						visible = true
					});
					this.Add(new CardStatConfigDelegate(KnockbackPowerStatName, true,
						(Card c, bool min) => min ? (float)c.characterConfig.knockbackImpulse.min : (float)c.characterConfig.knockbackImpulse.max)
					{
						visible = cardConfig.TechTreeConfig.effects.Contains(KnockbackPowerStatName)
					});
					if (cardConfig.hasPower)
					{
						// Returns the reciprocal of the regen rate, so a rate of 4 shows as 0.25.
						this.Add(new CardStatConfigDelegate(ChargedPowerRegenRateStatName, true,
							(Card c, bool min) => 1.0f / c.characterConfig.ChargedPowerRegenRate)
						{
							visible = cardConfig.TechTreeConfig.effects.Contains(ChargedPowerRegenRateStatName)
						});
					}
					this.Add(new CardStatConfigDelegate(NumberOfSummonedUnits, true,
						(Card c, bool min) => c.config.unitCount)
					{
						visible = cardConfig.unitCount > 1
					});
				}
			}

			// Each power adds its own stats through Add. Every lockable power adds a PowerLocked
			// entry under the same key, so only one remains.
			foreach (Power power in cardConfig.powers)
			{
				power.GetPowerStats(this);
				if (power.canBeLockedByTechTree)
				{
					this.Add(new CardStatConfigDelegate(PowerLocked, true,
						(Card c, bool i) => c.hasPowerEnabled ? 1 : 0)
					{
						visible = false
					});
				}
			}
		}

		public void Add(CardStatConfig statConfig)
		{
			// Configs with no name are ignored. A repeated name replaces the earlier config.
			if (statConfig != null && !String.IsNullOrEmpty(statConfig.name))
			{
				this[statConfig.name] = statConfig;
				CardStatConfigFormula statConfigFormula = statConfig as CardStatConfigFormula;
				if (statConfigFormula != null
					&& !String.IsNullOrEmpty(statConfig.name)
					&& this.cardConfig.TechTreeConfig != null
					&& statConfigFormula.formula.usedConstants != null)
				{
					HashSet<string> effects = this.cardConfig.TechTreeConfig.effects;
					foreach (var effect in statConfigFormula.formula.usedConstants)
					{
						if (effects.Contains(effect))
						{
							CardStatConfig previous;
							// The first formula to claim an effect keeps it. A later, different
							// formula only logs a warning, and re-adding the same config is not
							// reported.
							if (this.configs.TryGetValue(effect, out previous) && statConfig != previous)
							{
								Debug.LogWarning("The card's (" + this.cardConfig.Id + ") " +
									"techtree effect " + effect + " is used in more than one card formula " +
									statConfig.name + " and " + previous.name);
							}
							else
							{
								this.configs[effect] = statConfig;
							}
						}
					}
				}
			}
		}

		public string Interpolate(string text, Card card)
		{
			// The CardStats comes from a shared pool, so it is cleared before it is released
			// below.
			CardStats cardStats = Singleton<ObjectPool<CardStats>>.Instance.Get();
			this.UpdateStats(card, cardStats, true);

			string result = interpolationRegex.Replace(text, (match) =>
			{
				string identifier = match.Groups[2].ToString();
				CardStat cardStat = null;
				if (cardStats.TryGetValue(identifier, out cardStat))
				{
					string formatPrefix = match.Groups[1].ToString();
					// Only "%" selects percentage formatting; "+" and "-" stay absolute, and no
					// suffix shows the min-max range.
					bool hasPrefix = !String.IsNullOrEmpty(formatPrefix)
						&& formatPrefix != "+" && formatPrefix != "-";
					CardStatConfig.FormatType format = hasPrefix
						? CardStatConfig.FormatType.Percentage
						: CardStatConfig.FormatType.Absolute;
					string operation = match.Groups[3].ToString();
					if (operation.EndsWith("min", StringComparison.OrdinalIgnoreCase))
					{
						format |= CardStatConfig.FormatType.Min;
					}
					else if (operation.EndsWith("max", StringComparison.OrdinalIgnoreCase))
					{
						format |= CardStatConfig.FormatType.Max;
					}
					else
					{
						format |= CardStatConfig.FormatType.Range;
					}
					return cardStat.Format(CardStatConfig.ValueType.CurrentValue, format);
				}
				// Placeholders naming no known stat are left in the text as written.
				return match.ToString();
			});

			cardStats.Clear();
			Singleton<ObjectPool<CardStats>>.Instance.Release(cardStats);

			return result;
		}

		public void InterpolatationIssues(string text, Card card, List<string> issues)
		{
			CardStats cardStats = Singleton<ObjectPool<CardStats>>.Instance.Get();
			this.UpdateStats(card, cardStats, true);

			// The replacement result is discarded. The regex is run only to visit each match, and
			// an unknown name is added once per occurrence.
			interpolationRegex.Replace(text, (match) =>
			{
				string identifier = match.Groups[2].ToString();
				CardStat cardStat = null;
				if (!cardStats.TryGetValue(identifier, out cardStat))
				{
					issues.Add(identifier);
				}
				return match.ToString();
			});
		}

		/// <summary>
		/// Fills current values from the card, then next values from a fresh card built from the
		/// same config and advanced one step.
		/// </summary>
		public void UpdateUpgradeStats(Card card, CardStats cardStats)
		{
			this.UpdateStats(card, cardStats, true);

			Card futher_upgraded_card = new Card(card.config);

			if (card.techTree != null)
			{
				// When the current star level is full, the projection starts the next star level
				// with no stickers. Otherwise it keeps the current level and stickers whatever
				// slots are available.
				if (card.techTree.IsStarLevelFilled(card.starLevel))
				{
					futher_upgraded_card.techTree.SetBits(card.starLevel + 1, 0);
					futher_upgraded_card.techTree.Apply();
				}
				else
				{
					futher_upgraded_card.techTree.SetBits(card.starLevel, card.techTree.GetBits());
					futher_upgraded_card.techTree.StickerAvailableStickers();
					futher_upgraded_card.techTree.Apply();
				}
			}
			this.UpdateStats(futher_upgraded_card, cardStats, false);
		}

		private void UpdateStats(Card card, CardStats cardStats, bool currentValues)
		{
			// Pooled dictionaries may still hold entries from earlier use, so it is cleared before
			// the card writes its named values.
			Dictionary<string, object> namedValues = Singleton<ObjectPool<Dictionary<string, object>>>.Instance.Get();
			namedValues.Clear();

			card.GetNamedValues(namedValues);

			// Delegate stats are evaluated in this first pass and all other configs in the second.
			// That way formula stats can read delegate results from cardStats, whatever the
			// dictionary's order.
			foreach (KeyValuePair<string, CardStatConfig> values in this)
			{
				string statName = values.Key;
				CardStatConfig cardStatConfig = values.Value;
				CardStat cardStat = null;
				if (!cardStats.TryGetValue(statName, out cardStat))
				{
					// A missing stat is created by its config's CreateStat, e.g.
					// CardStatUpgradeLevel for UpgradeLevel.
					cardStat = values.Value.CreateStat(values.Value);
					cardStats[statName] = cardStat;
				}
				if (cardStat.config is CardStatConfigDelegate)
				{
					cardStatConfig.Evaluate(card, currentValues, namedValues, cardStat, cardStats);
				}
			}
			foreach (KeyValuePair<string, CardStatConfig> values in this)
			{
				string statName = values.Key;
				CardStatConfig cardStatConfig = values.Value;
				CardStat cardStat = null;
				if (!cardStats.TryGetValue(statName, out cardStat))
				{
					cardStat = values.Value.CreateStat(values.Value);
					cardStats[statName] = cardStat;
				}
				if (!(cardStat.config is CardStatConfigDelegate))
				{
					cardStatConfig.Evaluate(card, currentValues, namedValues, cardStat, cardStats);
				}
			}

			Singleton<ObjectPool<Dictionary<string, object>>>.Instance.Release(namedValues);
		}

		/// <summary>
		/// Current values come from the tree with this slot's sticker cleared. Next values come
		/// from the restored tree with the slot's effect applied directly, so the difference shows
		/// what the slot adds.
		/// </summary>
		public void SimulateSticker(Card card, CardStats cardStats, TechSlotConfig slot)
		{
			int x = slot.x;
			int y = slot.y;

			Card futherUpgradedCard = new Card(card.config);
			if (card.techTree != null)
			{
				futherUpgradedCard.techTree.SetBits(card.starLevel, card.techTree.GetBits());
				futherUpgradedCard.techTree.SetStickerAt(x, y, false);
				futherUpgradedCard.techTree.Apply();
				this.UpdateStats(futherUpgradedCard, cardStats, true);
				futherUpgradedCard.techTree.SetBits(card.starLevel, card.techTree.GetBits());
				futherUpgradedCard.techTree.Apply();
				slot.effect.ApplyTo(futherUpgradedCard);
				this.UpdateStats(futherUpgradedCard, cardStats, false);
			}
			else
			{
				this.UpdateStats(futherUpgradedCard, cardStats, true);
				this.UpdateStats(futherUpgradedCard, cardStats, false);
			}
		}

		/// <summary>
		/// Current values use the card's bits at its star level, and next values use the same bits
		/// at the following star level.
		/// </summary>
		public void SimulateEvolve(Card card, CardStats cardStats)
		{
			Card futherUpgradedCard = new Card(card.config);
			if (card.techTree != null)
			{
				futherUpgradedCard.techTree.SetBits(card.starLevel, card.techTree.GetBits());
				futherUpgradedCard.techTree.Apply();
				this.UpdateStats(futherUpgradedCard, cardStats, true);
				futherUpgradedCard.techTree.SetBits(card.starLevel + 1, card.techTree.GetBits());
				futherUpgradedCard.techTree.Apply();
				this.UpdateStats(futherUpgradedCard, cardStats, false);
			}
			else
			{
				this.UpdateStats(futherUpgradedCard, cardStats, true);
				this.UpdateStats(futherUpgradedCard, cardStats, false);
			}
		}
	}
}
