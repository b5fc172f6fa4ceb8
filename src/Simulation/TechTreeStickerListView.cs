/*
 * Sticker grid editor for one card. Init fills the list with one entry per grid cell, all sharing
 * a single CardStickerModel, and each item view tells its cell apart by position. The level
 * toggles, the duplicates field and Evolve change the card's tech tree or duplicate count, then
 * call UpdateItems. UpdateItems recomputes the available slots, syncs the controls and redraws
 * every cell, and its updatingItems flag stops the control events raised by that sync from acting
 * as input.
 */
using System;
using System.Collections.Generic;
using PrivoTro.DragonFire.TechTreeSystem;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire.Simulation
{
	public class TechTreeStickerListView : ListView<CardStickerModel, TechTreeStickerItemView>
	{

		public Card card { get; set; }
		public Action<Card, int, int> OnStickerChange;
		public Toggle[] levelButtons;
		public InputField duplicatesInput;
		public Text duplicatesRequired;
		private CardStickerModel cardModel;
		private bool updatingItems;

		protected override void Awake()
		{
			base.Awake();
			for (int i = 0; i < levelButtons.Length; i++)
			{
				var levelButton = levelButtons[i];
				if (levelButton != null)
				{
					// Copied on each iteration so every listener keeps its own level rather than
					// the loop's final i.
					int starLevel = i;
					levelButton.onValueChanged.AddListener(value =>
					{
						if (!updatingItems)
						{
							// Only a toggle that turns on selects a level.
							if (value)
							{
								StickerLevel(starLevel);
							}
						}
					});
				}
			}
			duplicatesInput.onValueChanged.AddListener(Duplicates);
		}

		public void Init(Card card)
		{
			this.card = card;
			// One model instance serves every cell, so the available set cleared and refilled in
			// UpdateItems is seen by all cells.
			cardModel = new CardStickerModel{ card = card, stickerAvailableList=new HashSet<TechSlotConfig>()};
			var list = new List<CardStickerModel>();
			var cols = TechTreeConfig.TechTreeWidth(card.config);
			var rows = TechTreeConfig.TechTreeHeight;
			for (int i = 0; i < cols*rows; i++)
				list.Add(cardModel);
			base.Init(list);
		}

		public void StickerLevel(int level)
		{
			if (card.techTree != null)
			{
				// Calls SetBits with the chosen level and 0, applies the tree, then notifies with
				// position 0,0.
				card.techTree.SetBits(level, 0);
				card.techTree.Apply();
				if (OnStickerChange != null)
				{
					OnStickerChange(card, 0, 0);
				}
				UpdateItems();
			}
		}

		public void Duplicates(string duplicates)
		{
			int duplicateCount;
			// Skips the text written by UpdateItems and any input that is not an integer.
			if (!updatingItems && int.TryParse(duplicates, out duplicateCount))
			{
				Duplicates(duplicateCount);
			}
		}

		public void Duplicates(int duplicates)
		{
			// Sends the absolute count to the inventory client but adds only the difference
			// locally. For example, going from 3 to 5 requests 5 and adds 2.
			var delta = duplicates - card.duplicateCount;
			OnDemandSingletonMonoBehaviour<Online>.Instance.rdvInventoryClient.RequestCheatCardDuplicates(new List<int> {card.config.Id}, new List<int> {duplicates});
			card.AddDuplicates(delta);
		}
		
		public void Evolve()
		{
			if (card.techTree != null)
			{
				// Fills the current star level if it is not filled yet. Otherwise it moves the
				// tree to the next level through SetBits.
				if (!card.techTree.IsStarLevelFilled())
				{
					card.techTree.FillStarLevel(card.techTree.starLevel);
					card.techTree.Apply();
				}
				else
				{
					card.techTree.SetBits(card.techTree.starLevel+1, 0);
					card.techTree.Apply();
				}
				if (OnStickerChange != null)
				{
					OnStickerChange(card, 0, 0);
				}
				UpdateItems();
			}
		}

		public void OpenCardPopup()
		{
			MenuManager.instance.GetTopmostState().PushChild("CardPopupScene", card);
		}
		
		/// <summary>
		/// Expects Init to have run and card.techTree to be set.
		/// </summary>
		public override void UpdateItems()
		{
			try
			{
				updatingItems = true;
				// The pooled list is only a buffer: its slots are copied into the shared set
				// before it is released.
				var techSlotConfigs = ListPool<TechSlotConfig>.Get();
				card.techTree.AvailableSlots(techSlotConfigs);
				cardModel.stickerAvailableList.Clear();
				cardModel.stickerAvailableList.UnionWith(techSlotConfigs);
				ListPool<TechSlotConfig>.Release(techSlotConfigs);
				for (int i = 0; i < levelButtons.Length; i++)
				{
					var levelButton = levelButtons[i];
					if (levelButton != null)
					{
						// Only the toggle whose index matches the card's star level stays on.
						levelButton.isOn = i == card.starLevel;
					}
				}
				var duplicates = card.ClampDuplicates(card.duplicateCount);
				var required = card.duplicatesForEvolving;
				duplicatesInput.text = $"{duplicates}";
				duplicatesRequired.text = $"{required}";
				base.UpdateItems();
			}
			finally
			{
				updatingItems = false;
			}
		}

		protected override void UpdateItem(int pos, View<CardStickerModel> view, CardStickerModel model)
		{
			// All cells share one model, so this sets the back reference that item views use in
			// OnChange.
			model.stickerListView = this;
			base.UpdateItem(pos, view, model);
		}
	}
}
