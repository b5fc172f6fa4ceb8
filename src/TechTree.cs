/*
 * Tracks which upgrade slots of one card carry stickers, along a single row of columns, and turns
 * that state into card stats, costs, experience and star-level evolution. Each star level owns a
 * window of columns that starts at StickerOffset and spans StickerWidth. A slot can be stickered
 * only if it sits in column 0 or next to a stickered column; UpdateAvailableSlotMap recomputes
 * this into availableMap after each change. Apply calls card.Reset, then applies every stickered
 * slot, the extra-sticker bonus and the special slots of each passed level. SetBits/GetBits and
 * SetRows/GetRows load and save the state, while ApplySticker and Evolve spend inventory, grant
 * experience and broadcast messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TechTree
	{
		/// <summary>
		/// Result of NextUpgradeType: Upgrade when an open available slot exists in the current
		/// level, Evolve when none does but the card can still gain a star, and MaxReached
		/// otherwise.
		/// </summary>
		public enum UpgradeType
		{
			Upgrade,
			Evolve,
			MaxReached
		}
		
		public TechTreeConfig config { get; private set; }
		/// <summary>
		/// Every write goes through ClampStarLevel, so assigning 7 stores 6 and assigning -1 stores
		/// 0.
		/// </summary>
		public int starLevel
		{
			get { return _starLevel; }
			private set { _starLevel = ClampStarLevel(value); }
		}
		
		Card card;
		int _starLevel;
		/// <summary>
		/// Both maps are width by 1, so y is always 0. stickerMap marks stickered columns;
		/// availableMap marks slots that may receive a sticker under the adjacency rule.
		/// </summary>
		bool[,] stickerMap;
		bool[,] availableMap;

		/// <summary>
		/// Paired with yd as (dx, dy) offsets: up, left, self, right, down. With a height of 1,
		/// only left, self and right pass the bounds check in UpdateAvailableSlotMap.
		/// </summary>
		static int[] xd = new int[] { 0, -1, 0, 1, 0 };
		static int[] yd = new int[] { -1, 0, 0, 0, 1 };

		private int ClampStarLevel(int starLevel)
		{
			return Mathf.Clamp(starLevel, 0, 6);
		}
		
		/// <summary>
		/// The maps are sized from card.config, while slot lookups mostly use the passed config;
		/// GetBits and GetRows read card.config.TechTreeConfig instead.
		/// </summary>
		public TechTree(TechTreeConfig config, Card card)
		{
			this.card = card;
			this.config = config;
			int width = TechTreeConfig.TechTreeWidth(card.config);
			stickerMap = new bool[width, 1];
			availableMap = new bool[width, 1];
		}

		/// <summary>
		/// Stat effects are applied in a fixed order after the reset: stickered slots by column,
		/// then the extra-sticker bonus, then one batch of special slots for each star level below
		/// starLevel.
		/// </summary>
		public void Apply(int extraStickers = 0)
		{
			card.Reset();

			int width = TechTreeConfig.TechTreeWidth(card.config);
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < 1; y++)
				{
					ApplyStickerToCard(card, x, y);
				}
			}

			// The bonus scales linearly and truncates to int. For example, 3 extra stickers with a
			// healthPercentage of 0.05 and a baseHealth.max of 200 give 30 extra health. It is
			// added only when the card has a character config and the experience config defines
			// upgrade values.
			if(extraStickers > 0)
			{
				card.extraStickers = extraStickers;
	
				if(card.config.CharacterConfig != null && PlayerConfig.experienceConfig.cardCharacterUpgradeValue != null)
				{
					card.extraHealth = (int)(extraStickers * PlayerConfig.experienceConfig.cardCharacterUpgradeValue.healthPercentage * card.config.CharacterConfig.baseHealth.max);
					card.extraDamage = (int)(extraStickers * PlayerConfig.experienceConfig.cardCharacterUpgradeValue.damagePercentage * card.config.CharacterConfig.baseDamage.max);
					card.characterConfig.health.Add(card.extraHealth);
					card.characterConfig.damage.Add(card.extraDamage);
				}
			}
			
			for (int i = 0; i < starLevel; i++)
			{
				ApplyEvolveStickersToCard(card, i);
			}
			
			UpdateAvailableSlotMap();
		}

		void ApplyStickerToCard(Card card, int x, int y)
		{
			TechSlotConfig slot = config.slotMap[x, y];
			if(slot != null && HasStickerAt(x, y))
			{
				TechTreeSystem.TechSlotEffect effect = slot.effect;
				effect.ApplyTo(card);
			}
		}
		
		/// <summary>
		/// Here starLevel is the index into config.specialSlots, not the tree's property. Indices
		/// past the list, and null entries, are skipped.
		/// </summary>
		void ApplyEvolveStickersToCard(Card card, int starLevel)
		{
			if (starLevel < config.specialSlots.Count)
			{
				List<TechSlotConfig> evolveSlots = config.specialSlots[starLevel];
				for (int i = 0; i < evolveSlots.Count; i++)
				{
					var slot = evolveSlots[i];
					if (slot != null)
					{
						TechTreeSystem.TechSlotEffect effect = slot.effect;
						effect.ApplyTo(card);
					}
				}
			}
		}

		public int GetNumStickeredSlots()
		{
			int amount = 0;

			int width = TechTreeConfig.TechTreeWidth(card.config);
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < 1; y++)
				{
					TechSlotConfig s = config.slotMap[x, y];

					if (s != null && stickerMap[x, y])
					{
						amount++;
					}
				}
			}

			return amount;
		}
		
		bool ValidPosition(int x, int y)
		{
			int width = TechTreeConfig.TechTreeWidth(card.config);
			if(x < 0 || x >= width || y < 0 || y >= 1)
			{
				return false;
			}

			return true;
		}
		
		public bool HasSlotAt(int x, int y)
		{
			return ValidPosition(x, y) && config.slotMap[x, y] != null;
		}
		
		public bool HasStickerAt(int x, int y)
		{
			return ValidPosition(x, y) && stickerMap[x, y];
		}
		
		public bool HasAvailableStickerAt(int x, int y)
		{
			return ValidPosition(x, y) && availableMap[x, y];
		}
		
		public bool HasStickerSlotAvailable(int x, int y)
		{
			return ValidPosition(x, y) && HasAvailableStickerAt(x, y) && config.slotMap[x, y] != null;
		}
		
		/// <summary>
		/// Availability is recomputed only when the sticker state actually changed, because
		/// SetStickerAtInternal returns false when it makes no change.
		/// </summary>
		public bool SetStickerAt(int x, int y, bool state, bool checkAvailability = true)
		{
			var result = SetStickerAtInternal(x, y, state, checkAvailability);
			if (result)
			{
				UpdateAvailableSlotMap();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only if the position is valid, the state differs, and either the
		/// availability check is skipped or the slot is available. Unsetting a sticker is checked
		/// against the same availability rule.
		/// </summary>
		private bool SetStickerAtInternal(int x, int y, bool state, bool checkAvailability = true)
		{
			if (ValidPosition(x, y) && stickerMap[x, y] != state)
			{
				//Ignore availability and allow first row to be empty i.e. while resetting.
				if (checkAvailability == false || HasStickerSlotAvailable(x, y))
				{
					stickerMap[x, y] = state;
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Rebuilds the state from a count: fills all earlier levels, then stickers the first
		/// rows[0] columns of this level's window, starting at its offset. Only rows[0] is read.
		/// Stickering stops at the tree width, and columns without a slot are passed over. For
		/// example, SetRows(2, 3) fills everything before level 2's offset, then stickers offset,
		/// offset+1 and offset+2.
		/// </summary>
		public void SetRows(int starLevel, params int[] rows)
		{
			Clear();
			// FillStarLevel also runs Apply(0) on the filled earlier levels. The stickers set
			// below are not applied to the card here.
			FillStarLevel(starLevel - 1);
			this.starLevel = starLevel;
			
			int counter = 0;
			int offsetX = TechTreeConfig.StickerOffset(card.config, this.starLevel);
			int width = TechTreeConfig.TechTreeWidth(card.config);
			for (int y = 0; y < rows.Length && y < 1; y++)
			{
				for (int x = offsetX; x < (offsetX + rows[y]) && x < width; x++)
				{
					if (HasSlotAt(x, y))
					{
						SetStickerAtInternal(x, y, true, false);
					}
					counter++;
				}
			}
			UpdateAvailableSlotMap();
		}
		
		/// <summary>
		/// Bit i stands for column offset+i of the level's window. The counter advances even on
		/// columns without a slot, so bit positions follow columns, not slot count. For example,
		/// with an offset of 4, bits 0b101 sticker columns 4 and 6 if they have slots. Shifts use
		/// counter &amp; 63, so bit 64 would wrap to bit 0.
		/// </summary>
		public void SetBits(int starLevel, long techTreeBits = 0L)
		{
			Clear();
			FillStarLevel(starLevel - 1);
			this.starLevel = starLevel;

			int counter = 0;
			int offsetX = TechTreeConfig.StickerOffset(card.config, this.starLevel);
			for (int y = 0; y < 1; y++)
			{
				for (int x = offsetX; x < offsetX + TechTreeConfig.StickerWidth(card.config, starLevel) && x < TechTreeConfig.TechTreeWidth(card.config); x++)
				{
					if (HasSlotAt(x, y))
					{
						SetStickerAtInternal(x, y, !((techTreeBits >> (counter & 63) & 1) == 0),false);
					}
					counter++;
				}
			}
			UpdateAvailableSlotMap();
		}

		/// <summary>
		/// Inverse of SetBits for the current level only; earlier levels are implied by starLevel.
		/// Because of short-circuiting, slotMap is indexed only after HasStickerAt has confirmed
		/// the position is valid.
		/// </summary>
		public long GetBits()
		{
			long bits = 0;
			int counter = 0;
			int offsetX = TechTreeConfig.StickerOffset(card.config, starLevel);
			for (int y = 0; y < 1; y++)
			{
				for (int x = offsetX; x < offsetX + TechTreeConfig.StickerWidth(card.config, starLevel); x++)
				{
					if (HasStickerAt(x, y) && card.config.TechTreeConfig.slotMap[x, y] != null)
					{
						bits |= (1L << (counter & 63));
					}
					counter++;
				}
			}
			return bits;
		}

		/// <summary>
		/// Returns the number of stickered slots in the current window, not a row index; SetRows
		/// reads that number as a run starting at the offset.
		/// </summary>
		public int GetRows()
		{
			int rows = 0;

			int offsetX = TechTreeConfig.StickerOffset(card.config, starLevel);
			for (int x = offsetX; x < offsetX + TechTreeConfig.StickerWidth(card.config, starLevel); x++)
			{
				if (HasStickerAt(x, 0) && card.config.TechTreeConfig.slotMap[x, 0] != null)
				{
					rows++;
				}
			}
			return rows;
		}

		/// <summary>
		/// The cost depends on the card's rarity, the tree's current starLevel and the tier of
		/// column x; y is not used.
		/// </summary>
		public List<ItemPile> StickerCosts(int x, int y)
		{
			int rarity = card.config.rarityLevel;
			int tier = TechTreeConfig.StickerTier(card.config, x);
			return Singleton<TechTreeSettings>.Instance.StickerCost(rarity, this.starLevel, tier);
		}

		public List<ItemPile> EvolveCosts(int starLevel)
		{
			int rarity = card.config.rarityLevel;
			return Singleton<TechTreeSettings>.Instance.EvolveCost(rarity, starLevel);
		}

		/// <summary>
		/// Non-currency piles are always checked, and currency piles only when
		/// checkInventoryCurrency is true. An empty cost list returns true.
		/// </summary>
		public bool CanSticker(int x, int y, bool checkInventoryCurrency = true)
		{
			var stickerPiles = StickerCosts(x, y);
			foreach (var stickerPile in stickerPiles)
			{
				if (!stickerPile.id.IsCurrency() || checkInventoryCurrency)
				{
					if (stickerPile.CheckAmountInInventory(ClientMetaGame.MetaPlayer.inventory, card) == false)
					{
						return false;
					}
				}
			}
			return true;
		}

		public bool CanEvolve(bool checkInventory = true, bool checkInventoryCurrency = true)
		{
			// Checks that the tree's own starLevel window is filled. When checkInventory is set,
			// every evolve cost pile must be held, and currency piles pass automatically if
			// checkInventoryCurrency is false.
			if (!IsStarLevelFilled(starLevel) ||
			    (checkInventory && !EvolveCosts(starLevel).All(i => 
				    (i.id.IsCurrency() && !checkInventoryCurrency) || 
				    i.CheckAmountInInventory(ClientMetaGame.MetaPlayer.inventory, card))))
			{
				return false;
			}
			
			if ( !card.upgradeable )
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Only the leftmost open, available slot in the current window is checked for
		/// affordability; its result is returned at once. Returns false if no such slot exists.
		/// </summary>
		public bool CanSticker(bool checkInventory = true, bool checkInventoryCurrency = true)
		{
			int offsetX = TechTreeConfig.StickerOffset(card.config, starLevel);
			for (int y = 0; y < 1; y++)
			{
				for (int x = offsetX; x < offsetX + TechTreeConfig.StickerWidth(card.config, starLevel); x++)
				{
					if (HasStickerSlotAvailable(x, y) && !HasStickerAt(x, y))
					{
						return !checkInventory || CanSticker(x, y, checkInventoryCurrency);
					}
				}
			}
			return false;
		}
		
		public UpgradeType NextUpgradeType()
		{
			// Passing false skips all inventory checks, so Upgrade means a slot is open, not that
			// the player can afford it.
			if (card.techTree.CanSticker(false))
			{
				return UpgradeType.Upgrade;
			}
			else if (!card.hasMaxStarLevel())
			{
				return UpgradeType.Evolve;
			}
			return UpgradeType.MaxReached;
		}

		/// <summary>
		/// Ignores availability and yields at most one slot per row. With a single row, that is the
		/// leftmost slot in the current window that exists and has no sticker.
		/// </summary>
		IEnumerable<TechSlotConfig> NextUpgradeSlots()
        {
			int minWidth = TechTreeConfig.StickerOffset(card.config, starLevel);
			int maxWidth = minWidth + TechTreeConfig.StickerWidth(card.config, starLevel);
			for (int y = 0; y < 1; y++)
			{
				for (int x = minWidth; x < maxWidth; x++)
				{
					if (HasSlotAt(x, y) && !HasStickerAt(x, y))
					{
						yield return config.slotMap[x, y];
						break;
					}
				}
			}
		}

		public void NextUpgradeSlots(List<TechSlotConfig> stickerList)
		{
			stickerList.Clear();
			stickerList.AddRange(NextUpgradeSlots());
		}

		public TechSlotConfig NextUpgradeSlot()
		{
			return NextUpgradeSlots().FirstOrDefault();
		}
		
		public void AvailableSlots(List<TechSlotConfig> stickerList)
		{
			stickerList.Clear();
			int minWidth = TechTreeConfig.StickerOffset(card.config, starLevel);
			int maxWidth = minWidth + TechTreeConfig.StickerWidth(card.config, starLevel);
			for (int y = 0; y < 1; y++)
			{
				for (int x = minWidth; x < maxWidth; x++)
				{
					// A stickered slot can also be marked available, because the self offset
					// counts its own sticker; the !stickerMap test leaves those out. availableMap
					// is true only where slotMap has a slot, so no null is added.
					if (HasAvailableStickerAt(x, y) && !stickerMap[x, y])
					{
						stickerList.Add(config.slotMap[x, y]);
					}
				}
			}
		}
		
		public void EvolveSlots(List<TechSlotConfig> stickerList)
		{
			stickerList.Clear();
			if (!card.hasMaxStarLevel())
            {
				if(starLevel < config.specialSlots.Count)
                {
					stickerList.AddRange(config.specialSlots[starLevel]);
				}
            }
		}

		/// <summary>
		/// Stickers the next slot without checking availability or cost. Pooled lists must be
		/// released after use, as done here.
		/// </summary>
		public void StickerNextUpgradeSlots()
        {
			var nextSlots = ListPool<TechSlotConfig>.Get();
			NextUpgradeSlots(nextSlots);
			foreach(var slot in nextSlots)
			{
				SetStickerAtInternal(slot.x, slot.y, true, false);
			}
			ListPool<TechSlotConfig>.Release(nextSlots);
		}

		/// <summary>
		/// The list is built once before stickering, so slots that become adjacent during this call
		/// are not included.
		/// </summary>
		public void StickerAvailableStickers()
		{
			var available = ListPool<TechSlotConfig>.Get();
			AvailableSlots(available);
			foreach (var slot in available)
			{
				SetStickerAtInternal(slot.x, slot.y, true, false);
			}
			ListPool<TechSlotConfig>.Release(available);
		}
		
		public int StickeredStickersInLevel()
		{
			return StickeredStickersInLevel(card.starLevel);
		}
		
		public int StickeredStickersInLevel(int starLevel)
		{
			//Count tech slots in this level. Note: Can't use config.slotMap because different stickers in different evolves can lead to same slots.
			int amount = 0;
			int x1 = TechTreeConfig.StickerOffset(card.config, starLevel);
			int x2 = x1 + TechTreeConfig.StickerWidth(card.config, starLevel);
			for (int x = x1; x < x2; x++)
			{
				for (int y = 0; y < 1; y++)
				{
					if (HasSlotAt(x, y) && stickerMap[x, y])
					{
						amount++;
					}
				}
			}
			return amount;
		}
		
		public int NonStickeredStickersInLevel()
		{
			return NonStickeredStickersInLevel(card.starLevel);
		}
		
		public int NonStickeredStickersInLevel(int starLevel)
		{
			//Count tech slots in this level. Note: Can't use config.slotMap because different stickers in different evolves can lead to same slots.
			int amount = 0;
			int x1 = TechTreeConfig.StickerOffset(card.config, starLevel);
			int x2 = x1 + TechTreeConfig.StickerWidth(card.config, starLevel);
			for (int x = x1; x < x2; x++)
			{
				for (int y = 0; y < 1; y++)
				{
					if (HasSlotAt(x, y) && !(stickerMap[x, y]))
					{
						amount++;
					}
				}
			}
			return amount;
		}

		/// <summary>
		/// A slot is available if any in-range column among left, self and right has a sticker, or
		/// if it sits in column 0. Columns with no slot config stay false.
		/// </summary>
		void UpdateAvailableSlotMap()
		{
			int width = TechTreeConfig.TechTreeWidth(card.config);
			for (int y = 0; y < 1; y++)
			{
				for (int x = 0; x < width; x++)
				{
					bool available = false;
					if (config.slotMap[x, y] != null)
					{
						for (int i = 0; i < 5; i++)
						{
							int nx = x + xd[i];
							int ny = y + yd[i];
							if (nx >= 0 && nx < width && ny >= 0 && ny < 1)
							{
								available |= HasStickerAt(nx, ny);
								available |= x == 0;
							}
						}
					}
					availableMap[x, y] = available;
				}
			}
		}

		public bool IsStarLevelFilled()
		{
			return IsStarLevelFilled(card.starLevel);
		}

		/// <summary>
		/// The level is clamped before its window is computed. A window with no slots counts as
		/// filled.
		/// </summary>
		public bool IsStarLevelFilled(int starLevel)
		{
			starLevel = ClampStarLevel(starLevel);
			int x1 = TechTreeConfig.StickerOffset(card.config, starLevel);
			int x2 = x1 + TechTreeConfig.StickerWidth(card.config, starLevel);
			for (int y = 0; y < 1; y++)
			{
				for (int x = x1; x < x2; x++)
				{
					if (HasSlotAt(x, y) && !HasStickerAt(x, y))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Greedily stickers the leftmost open slot in the current level. When a level becomes
		/// full, it moves on to the next one, and it stops when no slot is available or the amount
		/// runs out. Returns the unspent count. For example, 5 stickers with 3 slots at level 0
		/// fill level 0, move to level 1 and sticker 2 more, returning 0. Apply is not called.
		/// </summary>
		public int GenerateTechTree(int stickerAmount)
		{
			starLevel = 0;
			Clear();
			List<TechSlotConfig> available = new List<TechSlotConfig>();
			List<TechSlotConfig> candidates;
			int remaining = stickerAmount;
			UpdateAvailableSlotMap();
			AvailableSlots(available);
			while (remaining > 0 && available.Count > 0)
			{
				int minWidth = TechTreeConfig.StickerOffset(card.config, starLevel);
				int maxWidth = minWidth + TechTreeConfig.StickerWidth(card.config, starLevel);
				candidates = available.FindAll(slot => slot.x < maxWidth);
				if (candidates.Count > 0)
				{
					TechSlotConfig next = candidates.OrderBy(slot => slot.x).First();
					SetStickerAtInternal(next.x, next.y, true, false);
					if (IsStarLevelFilled(starLevel))
					{
						starLevel += 1;
					}
					remaining--;
				}
				else
				{
					// Raising the level widens the window. The setter clamps the level at 6.
					starLevel += 1;
				}
				UpdateAvailableSlotMap();
				AvailableSlots(available);
			}
			return remaining;
		}

		/// <summary>
		/// The property is set first, so a negative argument leaves starLevel at 0. Then every slot
		/// to the left of level starLevel+1's offset is stickered.
		/// </summary>
		public void FillStarLevel(int starLevel)
		{
			this.starLevel = starLevel;
			Clear();
			if (starLevel >= 0)
			{
				int offsetX = TechTreeConfig.StickerOffset(card.config, starLevel + 1);
				for (int y = 0; y < 1; y++)
				{
					for (int x = 0; x < offsetX; x++)
					{
						if (!stickerMap[x, y] && config.slotMap[x, y] != null)
						{
							SetStickerAtInternal(x, y, true, false);
						}
					}
				}
			}
			Apply(0);
		}

		/// <summary>
		/// Simulates the sticker into cardStats and formats the matching stat's upgrade value. If
		/// no stat matches, it falls back to the effect's addedValue; a null slot gives an empty
		/// string.
		/// </summary>
		public string StickerEffect(TechSlotConfig slotConfig, CardStats cardStats)
		{
			if (slotConfig != null)
			{
				card.config.variables.SimulateSticker(card, cardStats, slotConfig);
				var cardStat = cardStats.GetEffectStat(card, slotConfig.effect);
                if (cardStat != null)
				{
					return cardStat.Format(CardStatConfig.ValueType.UpgradeValue, null);
				}
			}
			return slotConfig != null ? slotConfig.effect.addedValue : string.Empty;
		}

		/// <summary>
		/// Returns the names of the stats that the simulated evolve marks as upgraded.
		/// </summary>
		public List<string> EvolveEffect(CardStats cardStats)
		{
			List<string> effects = new List<string>();
			card.config.variables.SimulateEvolve(card, cardStats);
			foreach (KeyValuePair<string, CardStat> pair in cardStats)
			{
				CardStat cardStat = pair.Value;
				if (cardStat.HasUpgrade)
				{
					effects.Add(cardStat.config.name);
				}
			}
			return effects;
		}

		/// <summary>
		/// The index is the column relative to the current level's offset; for example, x 7 with an
		/// offset of 5 gives index 2.
		/// </summary>
		public int StickerExperience(int x, int y)
		{
			int index = x - TechTreeConfig.StickerOffset(card.config, starLevel);
			return Singleton<TechTreeSettings>.Instance.StickerExperience(card.config.rarityLevel, starLevel, index);
		}

		public int EvolveExperience()
		{
			return Singleton<TechTreeSettings>.Instance.EvolveExperience(card.config.rarityLevel, starLevel);
		}

		/// <summary>
		/// Costs and experience are read before the sticker is set, while starLevel is unchanged.
		/// Apply then rebuilds the card's stats from the new sticker state.
		/// </summary>
		public bool ApplySticker(int x, int y)
		{
			if (!HasStickerSlotAvailable(x, y) || HasStickerAt(x, y) || !CanSticker(x, y))
			{
				return false;
			}
			foreach (var pile in StickerCosts(x, y))
			{
				pile.RemoveFromInventory(ClientMetaGame.MetaPlayer.inventory, card);
			}
			int experience = StickerExperience(x, y);
			ClientMetaGame.MetaPlayer.AddExperience(card, experience, true);
			SetStickerAt(x, y, true);
			Apply();
			Messenger.Broadcast("CardUpgraded");
			return true;
		}

		public bool Evolve()
		{
			// Duplicates, costs and experience all use the current starLevel. SetBits then raises
			// the level, leaving all earlier levels filled and the new window empty.
			if (CanEvolve())
			{
				card.AddDuplicates(-card.duplicatesForEvolving);
				foreach (var pile in EvolveCosts(starLevel))
				{
					pile.RemoveFromInventory(ClientMetaGame.MetaPlayer.inventory, card);
				}
				int experience = EvolveExperience();
				ClientMetaGame.MetaPlayer.AddExperience(card, experience, true);
				SetBits(starLevel + 1, 0L);
				Apply();
				Messenger<int>.Broadcast("OnUpgradeCardStarLevel", starLevel);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Recomputing availability after clearing leaves only a slot in column 0 open.
		/// </summary>
		public void Clear()
		{
			int width = TechTreeConfig.TechTreeWidth(card.config);
			for (int y = 0; y < 1; y++)
			{
				for (int x = 0; x < width; x++)
				{
					stickerMap[x, y] = false;
					availableMap[x, y] = false;
				}
			}
			UpdateAvailableSlotMap();
		}
	}
}
