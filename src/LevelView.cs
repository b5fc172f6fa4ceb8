/*
 * Draws a debug panel with four tabs: the player's deck, the spawners' cards, the live battle
 * units, and unit state histories collected from debouncing messages. OnScrollViewGUI runs one tab
 * branch per GUI pass, chosen by the toolbar index, and each tab reads global game state directly.
 * The debouncing tab is fed by OnUnitStateDebouncing, which is registered in Start and removed in
 * Destroy. Its list therefore grows only while the view is subscribed, and it is emptied only by
 * the Clear button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class LevelView : DebugView
	{
		public override string ViewName { get { return "Level"; } }

		public string[] tabs = { "Player Deck", "Spawners", "Units", "Debouncing" };

		int selectedTab;

		bool units;

		Unit selectedUnit;
		UnitStateHistory selectedUnitStateHistory;

		List<UnitStateHistory> listOfDebouncedUnits = new List<UnitStateHistory>();

		public override void Start()
		{
			base.Start();
			Messenger<Unit, UnitStateHistory>.AddListener("UnitStateChangeDebouncing", OnUnitStateDebouncing);
		}

		public override void Destroy()
		{
			base.Destroy();
			Messenger<Unit, UnitStateHistory>.RemoveListener("UnitStateChangeDebouncing", OnUnitStateDebouncing);
		}

		public override void OnScrollViewGUI()
		{
			// Mathf.Max clamps the toolbar result so selectedTab never drops below zero.
			selectedTab = Mathf.Max(0, GUILayout.Toolbar(selectedTab, tabs));

			GUILayout.BeginVertical();
			// With no meta player, the deck tab's condition fails and the later branches test
			// other indices, so nothing is drawn for that tab.
			if (selectedTab == 0 && ClientMetaGame.MetaPlayer != null)
			{
				GUILayout.Label("Player experience: " + ClientMetaGame.MetaPlayer.Experience);
				GUILayout.Label("Player total cards: " + ClientMetaGame.MetaPlayer.Cards.Count);
				// Sums the stickered slots over the deck's cards; a card without a tech tree adds
				// nothing.
				var stickers = 0;
				foreach(var card in ClientMetaGame.MetaPlayer.Deck) {
					if (card.techTree != null) {
						stickers += card.techTree.GetNumStickeredSlots();
					}
				}
				GUILayout.Label("Player total stickers: " + stickers);
				GUILayout.Label("Player Deck");
				foreach (var card in ClientMetaGame.MetaPlayer.Deck)
				{
					CardInfo(card);
				}
			}
			else if (selectedTab == 1)
			{
				foreach (var spawner in SpawnAction.spawners)
				{
					GUILayout.Label("Spawner " + spawner.name);
					foreach (var card in spawner.Cards)
					{
						CardInfo(card);
					}
				}
			}
			else if (selectedTab == 2)
			{
				// The units tab draws nothing unless the battlefield, its handler and its logic
				// all exist.
				if (SingletonMonoBehaviour<BattleField>.Instance != null && SingletonMonoBehaviour<BattleField>.Instance.handler != null && SingletonMonoBehaviour<BattleField>.Instance.handler.Logic != null) {
					foreach (var unit in SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units)
                    {
						var u = unit.Value;
						GUILayout.BeginHorizontal();
                        GUILayout.Label(u.id + " " + u.name + " " + u.team);
						GUILayout.FlexibleSpace();
						if (GUILayout.Button("Select"))
						{
							selectedUnit = u;
						}
						GUILayout.EndHorizontal();
                    }
					// The selection is kept across GUI passes, so the chosen unit's history keeps
					// drawing below the list until another unit is selected.
					if (selectedUnit != null && selectedUnit.unitStateHistory != null) {
						selectedUnit.unitStateHistory.OnGUI();
					}
				}
			}
			else if (selectedTab == 3)
			{
				if (listOfDebouncedUnits.Count > 0)
				{
					// On the frame Clear is pressed, the list is emptied and not drawn.
					if( GUILayout.Button("Clear")) {
						listOfDebouncedUnits.Clear();
					} else {
						foreach (var uStateHistory in listOfDebouncedUnits) {
							// Only the selected history is drawn in full; every other entry shows
							// an Inspect button that makes it the selected one.
							if(selectedUnitStateHistory == uStateHistory) {
								uStateHistory.OnGUI();
							} else if(GUILayout.Button(uStateHistory.unit.id + " " + uStateHistory.unit.card.config.NameKey + " Inspect")) {
								selectedUnitStateHistory = uStateHistory;
							}
						}
					}
				} else {
					GUILayout.Label("Yeah! No issues");
				}
			}

			GUILayout.EndVertical();
		}

		/// <summary>
		/// Draws one card's name and sticker count. For character cards it also shows health and
		/// damage, each split into base, sticker and extra parts.
		/// </summary>
		private void CardInfo(Card card)
		{
			GUILayout.Label(LocalizationManager.Instance.GetCardNameText(card.config, false));

			var metaCard = CardConfigs.GetCardById(card.config.Id);
			var treeCount = card.techTree == null ? "Missing techtree" : card.techTree.GetNumStickeredSlots().ToString();
			GUILayout.BeginHorizontal();
			GUILayout.Space(10);
			GUILayout.Label("Stickers: " + treeCount + " + " + card.extraStickers);

			
			if(card.config.CharacterConfig != null) {
				// --------------------------------------------
				{
				// Health calc
				var baseHealth = (int) metaCard.CharacterConfig.baseHealth.max;
				var finalHealth = (int) card.characterConfig.health.max;
				// The sticker part is the remainder: a final health of 150 with a base of 100 and
				// an extra of 20 gives 30 from stickers.
				var stickerHealth = finalHealth - baseHealth - card.extraHealth;
				GUILayout.Label("Health: " + finalHealth + " = " + baseHealth + " + " + stickerHealth + " + " + card.extraHealth);
				}

				// --------------------------------------------
				{
				// Damage calc
				var baseHealth = (int) metaCard.CharacterConfig.baseDamage.max;
				var finalHealth = (int) card.characterConfig.damage.max;
				var stickerHealth = finalHealth - baseHealth - card.extraDamage;
				GUILayout.Label("Damage: " + finalHealth + " = " + baseHealth + " + " + stickerHealth + " + " + card.extraDamage);
				}
			}
			GUILayout.EndHorizontal();
		}

		void OnUnitStateDebouncing(Unit unit, UnitStateHistory unitStateHistory) {
			if(unitStateHistory != null) {
				// Each message adds a clone of the given history, and null histories are ignored.
				listOfDebouncedUnits.Add(unitStateHistory.Clone());
			}
		}
	}
}
