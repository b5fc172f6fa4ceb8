using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire.PowerSystem
{
	/// <summary>
	/// Can attack filter filters selectable units based on their ability to attack.
	/// </summary>
	public class CanAttackFilter : SelectorFilter
	{
		private bool canAttack;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrivoTro.DragonFire.PowerSystem.CanAttackFilter"/> class.
		/// </summary>
		/// <param name="canAttack">Should be always true.</param>
		public CanAttackFilter(bool canAttack)
		{
			this.canAttack = canAttack;
		}

		public override bool ShouldFilterOut(Selectable s, string uniqueId = "", bool includeAll = false)
		{
			// A unit that can no longer be found is always filtered out.
			Unit unit = BattleField.Instance.handler.Logic.GetCharacter(s.unitId);
			if (unit == null)
			{
				return true;
			}
			return unit.CharacterConfig.canAttack != canAttack;
		}
	}

	/// <summary>
	/// Card identifier filter filters units based on their card id.
	/// </summary>
	public class CardIdFilter : SelectorFilter
	{
		private HashSet<int> cardIds;
		private bool invert;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrivoTro.DragonFire.PowerSystem.CardIdFilter"/> class.
		/// </summary>
		/// <param name="cardIdListAsCommaSeparatedString">List of card ids as comma separated string.</param>
		/// <param name="inverted">If true filteroutall except cards defined in cardIdListAsCommaSeparatedString.</param>
		public CardIdFilter(string cardIdListAsCommaSeparatedString, bool inverted)
		{
			// A blank list leaves cardIds null and invert false, so every unit is kept.
			if (cardIdListAsCommaSeparatedString.Trim().Length == 0)
			{
				return;
			}
			this.cardIds = new HashSet<int>();
			this.invert = inverted;
			string[] splittedIds = cardIdListAsCommaSeparatedString.Split(new char[] { ',' });
			foreach (string cardId in splittedIds)
			{
				// int.Parse throws on an empty or non-numeric entry. For example, "1,,2" fails.
				cardIds.Add(int.Parse(cardId));
			}
		}

		public override bool ShouldFilterOut(Selectable s, string uniqueId = "", bool includeAll = false)
		{
			// If we have not defined any cards
			if (cardIds == null)
			{
				return invert;
			}

			Unit unit = BattleField.Instance.handler.Logic.GetCharacter(s.unitId);
			if (unit != null)
			{
				bool containsCard = false;
				foreach (int id in cardIds)
				{
					if (unit.card.config.Id == id)
					{
						containsCard = true;
						break;
					}
				}
				// If contains card id in list and not invert
				if (invert == false && containsCard == true)
				{
					return false;
				}
				// If does not contain card id in list and is invert
				if (invert == true && containsCard == false)
				{
					return false;
				}
			}
			// Also reached when the unit is missing, which filters it out whatever invert is.
			return true;
		}
	}

	/// <summary>
	/// Selector filter.
	/// </summary>
	public abstract class SelectorFilter
	{
		/// <summary>
		/// Method for getting if matching values should be filtered out.
		/// </summary>
		/// <returns><c>true</c>, if out was filtered, <c>false</c> otherwise.</returns>
		/// <param name="s">S.</param>
		/// <param name="uniqueId">Unique id - Used for temporary tags for example</param>
		/// <param name="includeAll">Include all - If value is true and all tags defined needs to match, used for temporary tags for example</param>
		public abstract bool ShouldFilterOut(Selectable s, string uniqueId = "", bool includeAll = false);
	}

	/// <summary>
	/// Team (side) filter. Filters out unit based on if unit's team matches to filter's team.
	/// </summary>
	public class SideFilter : SelectorFilter
	{
		private Side side;
		private Team castTeam;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrivoTro.DragonFire.PowerSystem.SideFilter"/> class.
		/// </summary>
		/// <param name="side">Side.</param>
		/// <param name="castTeam">Cast team.</param>
		public SideFilter(Side side, Team castTeam)
		{
			this.castTeam = castTeam;
			this.side = side;
		}

		public override bool ShouldFilterOut(Selectable s, string uniqueId = "", bool includeAll = false)
		{
			// Both keeps every selectable, including ones whose unit is missing.
			if (side == Side.Both)
			{
				return false;
			}
			Unit unit = BattleField.Instance.handler.Logic.GetCharacter(s.unitId);
			if (unit != null)
			{
				// The side is relative to the caster's team, not an absolute side.
				Side unitSide = unit.team == castTeam ? Side.Friendly : Side.Enemy;
				return unitSide != side;
			}
			return true;
		}
	}

	/// <summary>
	/// Tag filter. Filters out unit based on if unit's tag matches to filter's tag.
	/// </summary>
	public class TagFilter : SelectorFilter
	{
		private HashSet<int> includeTags;
		private HashSet<int> excludeTags;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrivoTro.DragonFire.PowerSystem.TagFilter"/> class.
		/// </summary>
		/// <param name="includeTaglistAsCommaSeparatedString">Tags to include - When tag is found included values are true</param>
		/// <param name="excludeTaglistAsCommaSeparatedString">Tags to exclude - When tag is found included values are false</param>
		public TagFilter(string includeTaglistAsCommaSeparatedString, string excludeTaglistAsCommaSeparatedString)
		{
			this.includeTags = new HashSet<int>();
			this.excludeTags = new HashSet<int>();
			if (includeTaglistAsCommaSeparatedString.Trim().Length > 0)
			{
				string[] splittedTags = includeTaglistAsCommaSeparatedString.Split(new char[] { ',' });
				foreach (string tag in splittedTags)
				{
					// Tags are stored as string hash codes and compared case-sensitively. Unit
					// tags must be hashed the same way, and names with equal hashes count as one
					// tag.
					includeTags.Add(tag.Trim().GetHashCode());
				}
			}
			if (excludeTaglistAsCommaSeparatedString.Trim().Length > 0)
			{
				string[] splittedTags = excludeTaglistAsCommaSeparatedString.Split(new char[] { ',' });
				foreach (string tag in splittedTags)
				{
					excludeTags.Add(tag.Trim().GetHashCode());
				}
			}
		}

		public override bool ShouldFilterOut(Selectable s, string uniqueId, bool includeAll = false)
		{
			if (includeTags == null && excludeTags == null)
			{
				return false;
			}
			Unit unit = BattleField.Instance.handler.Logic.GetCharacter(s.unitId);
			if (unit != null)
			{
				bool? includeFlag = null;
				bool? excludeFlag = null;
				// A flag stays null when its set is empty, meaning that set takes no part in the
				// decision.
				CheckTags(unit, includeTags, ref includeFlag, uniqueId, includeAll);
				CheckTags(unit, excludeTags, ref excludeFlag, uniqueId, includeAll);
				if (includeFlag != null && excludeFlag != null)
				{
					// With both sets, a unit is kept only if it matched an include tag and no
					// exclude tag.
					return !(includeFlag.Value && !excludeFlag.Value);
				}
				else if (includeFlag != null && excludeFlag == null)
				{
					return !includeFlag.Value;
				}
				else if (includeFlag == null && excludeFlag != null)
				{
					return excludeFlag.Value;
				}
				// No tags configured on either side, so the unit is kept.
				return false;
			}
			return true;
		}

		private void CheckTags(Unit u, HashSet<int> tags, ref bool? flag, string uniqueId, bool includeAll)
		{
			foreach(int tag in tags)
			{
				// Reset on every tag. Without includeAll the first hit ends the loop as true. With
				// includeAll one miss ends it as false, so true means every tag matched.
				flag = false;
				int tagHash = tag;
				// Check if we are using temporary tags.
				if (uniqueId != null)
				{
					if (tagHash == "TemporaryMarked".GetHashCode())
					{
						tagHash = TagTools.CreateTemporaryTag(uniqueId).GetHashCode();
					}
				}
				if (u.HasTag(tagHash))
				{
					flag = true;
					if (!includeAll)
					{
						break;
					}
				}
				// In case we need to include all.
				else if (includeAll && !u.HasTag(tagHash))
				{
					flag = false;
					break;
				}
			}
		}
	}
}
