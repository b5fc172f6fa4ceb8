/*
 * Draws one cell of a card's sticker grid and turns its toggle into tech tree edits. UpdateView
 * works out the cell from its list position, colours the toggle and fills the effect and stat
 * texts. OnChange sets the sticker, applies the tree, notifies the list view and has it redraw
 * every cell. The updatingItems flag stops a redraw from being taken as user input.
 */
using System;
using System.Linq;
using PrivoTro.DragonFire.TechTreeSystem;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire.Simulation
{
	public class TechTreeStickerItemView : View<CardStickerModel>
	{
		/// <summary>
		/// Column and row of this cell, recomputed from the list position in each UpdateView.
		/// </summary>
		public int x;
		public int y;
		public Text effectNameText;
		public Text effectValueText;
		public Text stateNameText;
		public Text statText;
		private Toggle _toggle;
		/// <summary>
		/// Looked up on first use and then cached.
		/// </summary>
		public Toggle toggle { get { return _toggle??(_toggle = GetComponentInChildren<Toggle>()); } }
		private bool updatingItems = false;

		TechTree techTree
		{
			get { return model == null || model.card == null? null : model.card.techTree; }
		}
		TechSlotConfig slotConfig {
			// This assumes model, card and config are all set. It is only read after techTree has
			// been found to be non-null.
			get { return model.card.config.TechTreeConfig.slotMap[x, y]; }
		}
		/// <summary>
		/// Scratch stats, reused across updates of this cell for the sticker simulation.
		/// </summary>
		CardStats cardStats = new CardStats();

		void Awake()
		{
			toggle.onValueChanged.AddListener(OnChange);
		}

		void OnChange(bool value)
		{
			// Ignored while UpdateView is setting isOn, so redrawing a cell does not write back to
			// the tech tree.
			if (!updatingItems && techTree != null)
			{
				model.card.techTree.SetStickerAt(x, y, value);
				model.card.techTree.Apply();
				if (model.stickerListView.OnStickerChange != null)
				{
					model.stickerListView.OnStickerChange(model.card, x, y);
				}
				// Redraws every cell. That redraw also recomputes the available-slot set used for
				// the yellow highlight.
				model.stickerListView.UpdateItems();
			}
		}

		public override void UpdateView(int pos, CardStickerModel model)
        {
	        try
	        {
		        updatingItems = true;
	            base.UpdateView(pos, model);
		        effectNameText.text = String.Empty;
		        effectValueText.text = String.Empty;
		        stateNameText.text = String.Empty;
		        statText.text = String.Empty;
		        if (techTree != null)
		        {
			        // Cells run column by column: with a height of 4, position 9 gives x 2 and y
			        // 1.
			        x = pos/TechTreeConfig.TechTreeHeight;
			        y = pos%TechTreeConfig.TechTreeHeight;
			        var tier = TechTreeConfig.StickerTier(model.card.config, x);
			        var level = TechTreeConfig.StickerLevel(model.card.config, x);
			        var hasSlotAt = techTree.HasSlotAt(x, y);
			        // A cell without a slot is grey and can't be clicked. A cell with a slot is
			        // white, or yellow when that slot is in the available set.
			        toggle.interactable = hasSlotAt;
			        if (hasSlotAt)
			        {
				        toggle.image.color = Color.white;
				        toggle.isOn = techTree.HasStickerAt(x, y);
				        if (slotConfig != null)
				        {
					        var effect = slotConfig.effect;
					        var effectName = effect.effectName;
					        var originalValue = effect.originalValue;
					        var addedValue = effect.addedValue;
					        effectNameText.text = $"{effectName} t{tier} l{level}";
					        // Shows only the added value when it equals the original, otherwise
					        // shows original(added).
					        effectValueText.text = originalValue == addedValue ? addedValue : $"{originalValue}({addedValue})";
					        if (model.stickerAvailableList.Contains(slotConfig))
					        {
						        toggle.image.color = Color.yellow;
					        }
					        // The card config simulates this slot's sticker into cardStats. If
					        // there is no matching stat, the cell shows not used in red.
					        model.card.config.variables.SimulateSticker(model.card, cardStats, slotConfig);
					        CardStat statEffect = cardStats.GetEffectStat(model.card, effect);
					        if (statEffect != null)
					        {
						        var stat = statEffect.Format(CardStatConfig.ValueType.UpgradeValue, null);
						        if (effect.effectName != statEffect.config.name)
						        {
							        stateNameText.text = "stat: " + statEffect.config.name;
						        }
						        else
						        {
							        stateNameText.text = string.Empty;
						        }
								stateNameText.color = Color.black;
						        // Shows the stat gain only when the formatted stat differs from
						        // the effect's added value.
						        if (addedValue != stat)
						        {
							        statText.text = "stat gain: " + stat;
						        }
						        else
						        {
							        statText.text = string.Empty;
						        }
					        }
					        else
					        {
						        stateNameText.text = "not used";
								stateNameText.color = Color.red;
						        statText.text = string.Empty;
					        }
				        }
			        }
			        else
			        {
				        toggle.image.color = Color.grey;
			        }
		        }
	        }
	        finally
	        {
		        updatingItems = false;
	        }
        }
	}
}
