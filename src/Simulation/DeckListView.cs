/*
 * Edits one deck in the simulation tools. The rows come from a DeckAdapter, and the inputs
 * bulk-set sticker count, sticker level or player experience for every listed card. Init picks the
 * adapter, pushes its experience into the fields, then loads its cards. Row edits change both the
 * view's collection and adapter.deck; nothing here calls Save. UpdateItems refreshes the rows and
 * the sticker, mana and level-toggle summary, while updatingItems stops the listeners from
 * reacting to those programmatic changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire.Simulation
{
	public class DeckListView : CardListView
	{
		public Text stickerText;
		
		public Text manaText;
		
		public InputField stickerAmount;
		public Toggle[] levelToggles;
		
		public InputField ExperienceInputField;
		public InputField kidLevelInputField;

		public Button kidLevelAuto;

		public DeckAdapter deck;

		/// <summary>
		/// True while UpdateItems runs. Setting toggle.isOn there fires onValueChanged, and this
		/// flag stops that event from reapplying StickerLevel to every card.
		/// </summary>
		private bool updatingItems;

		protected override void Awake()
		{
			base.Awake();

			stickerAmount.onValueChanged.AddListener(value => SetStickers(value));
			
			for (int i = 0; i < levelToggles.Length; i++)
			{
				// The index is copied so each listener keeps its own value instead of the loop
				// variable's final one.
				int level = i;
				Toggle toggle = levelToggles[i];
				if (toggle != null)
				{
					toggle.onValueChanged.AddListener(value =>
					{
						if (!updatingItems)
						{
							// Only the toggle being switched on acts; the one being switched off
							// is ignored.
							if (value)
							     StickerLevel(level);
						}
					});
				}
			}

			kidLevelInputField.onValueChanged.AddListener(value =>
			{
				if (!updatingItems) 
				    KidLevel(value);
			});
			
			
			ExperienceInputField.onValueChanged.AddListener(value =>
			{
				if (!updatingItems)
					KidExpLevel(value);
			});
			
			kidLevelAuto.onClick.AddListener(() =>
			{
				KidLevelAuto();
			});
		}

		public void Init(MetaPlayer metaPlayer, List<Card> deck)
		{
			//si le deck est le metaDeck metaplayer alors all cards true
			bool allCards = deck == metaPlayer.Cards;
			this.deck = new MetaPlayerDeckAdapter(metaPlayer, allCards);
			// Experience is set before the rows load, so the experience and level fields already
			// show the adapter's value.
			KidExpLevel(this.deck.Experience);
			Init(this.deck.deck);
		}
		
		public void Init(SimulationData simulationData, bool playerA)
		{
			this.deck = new SimulationDataDeckAdapter(simulationData, playerA);
			KidExpLevel(deck.Experience);
			Init(deck.deck);
		}

		public void KidLevel(string level)
		{
			int levelInt;
			if (int.TryParse(level, out levelInt))
			{
				KidLevel(levelInt);
			}
		}
		
		public void KidExpLevel(string exp)
		{
			int expInt;
			if (int.TryParse(exp, out expInt))
			{
				KidExpLevel(expInt);
			}
		}

		
		public void KidLevelAuto()
		{
			// Sums the experience earned by each card that has a tech tree: one PlaceSticker
			// reward per stickered slot, plus EvolveExperience for each star level reached. For
			// example, 3 stickered slots at star level 2 add three sticker rewards and
			// EvolveExperience for steps 0 and 1.
			int nbSlots = 0;
			int exp = 0;
			foreach (CardModel model in collection)
			{
				if (model.card != null && model.card.techTree != null)
				{
					nbSlots = model.card.techTree.GetNumStickeredSlots();
					for (int i = 0; i < nbSlots; i++)
					{
						exp += model.card.GetActionExperience(ExperienceConfig.PlayerRewardAction.PlaceSticker);
					}
					
					for (int i = 0; i < model.card.starLevel; i++)
					{
						int experienceReward = Singleton<TechTreeSettings>.Instance.EvolveExperience(model.card.config.rarityLevel, i);
						exp += experienceReward;
					}
				}
			}
			
			KidExpLevel(exp);
		}
		
		public void KidLevel(int level)
		{
			// Writes the total experience needed for that level, then mirrors both values into the
			// fields.
			deck.Experience = PlayerConfig.experienceConfig.GetTotalExperienceNeededForPlayerLevelUp(level);
			ExperienceInputField.text = deck.Experience.ToString();
			kidLevelInputField.text = level.ToString();
		}
		
		public void KidExpLevel(int exp)
		{
			deck.Experience = exp;
			ExperienceInputField.text = deck.Experience.ToString();
			// The level field is derived back from the experience.
			kidLevelInputField.text =  PlayerConfig.experienceConfig.GetPlayerLevelFromExperience(exp).ToString();
		}

		public void StickerLevel(int level)
		{
			foreach (CardModel model in collection)
			{
				Card card = model.card;
				if (card.techTree != null)
				{
					card.techTree.SetBits(level, 0L);
				}
			}
			UpdateItems();
		}
		
		public void SetStickers(string amount)
		{
			int amountInt;
			if (int.TryParse(amount, out amountInt))
			{
				SetStickers(amountInt);
			}
		}
		public void SetStickers(int amount)
		{
			foreach (CardModel model in collection)
			{
				Card card = model.card;
				if (card.techTree != null)
				{
					card.techTree.GenerateTechTree(amount);
				}
			}
			UpdateItems();
		}
		
		public void AddCard()
		{
			string msg = "InSceneMenuState";
			string state = typeof(CardListMenu).Name;
			Messenger<string, object>.Broadcast(
				msg, state,
				new CardListMenu.Options
				{
					OnCardAdd = (cardList, card) =>
					{
						// A card added from the picker goes into both this view's rows and the
						// adapter deck, and both lists refresh.
						collection.Add(new CardModel
						{
							card = card
						});
						deck.deck.Add(card);
						cardList.UpdateItems();
						UpdateItems();
					},
					OnCardRemove = (cardList, card) =>
					{
						// Removal from the picker matches by config Id, so every copy with that Id
						// leaves both the rows and the deck.
						collection.RemoveAll(cardModel => 
						{
							return cardModel.card != null && cardModel.card.config.Id == card.config.Id;
						});
						
						deck.deck.RemoveAll(cardModel => 
						{
							return cardModel != null && cardModel.config.Id == card.config.Id;
						});
						
						cardList.UpdateItems();
						UpdateItems();
					}
				});
		}

		public override void CardRemove(CardItemView view)
		{
			base.CardRemove(view);
			// Only this item's model is removed, and its card leaves the adapter deck.
			collection.RemoveAll(model => model == view.model);
			deck.deck.Remove(view.model.card);
			UpdateItems();
		}
		
		public override void UpdateItems()
		{
			try
			{
				updatingItems = true;
				base.UpdateItems();
				UpdateStickersAndAverageMana();
			}
			finally
			{
				updatingItems = false;
			}
		}

		private void UpdateStickersAndAverageMana()
		{
			int count = 0;
			float manaTotal = 0.0f;
			int stickers = 0;
			// Starts at int.MaxValue so the first card sets the minimum. With no models it is 0;
			// if every model lacks a card, it stays int.MaxValue and no toggle is lit.
			int deckLevel = collection.Count > 0 ? int.MaxValue : 0;
			foreach (CardModel model in collection)
			{
				Card card = model.card;
				if (card != null)
				{
					if (model.card.techTree != null)
					{
						stickers += model.card.techTree.GetNumStickeredSlots();
					}
					manaTotal += card.config.ManaCost;
					// deckLevel ends as the lowest star level. For example, levels 2, 3 and 1 turn
					// on the toggle at index 1.
					deckLevel = System.Math.Min(card.starLevel, deckLevel);
					count++;
				}
			}
			stickerText.text = "Stickers: " + stickers.ToString();
			// Shows the average mana cost over the cards present, so costs 3, 4 and 5 show 4; with
			// no cards it shows 0.
			manaText.text = "Mana: " + (count > 0 ? manaTotal / count : 0.0f).ToString();

			for (int i = 0; i < levelToggles.Length; i++)
			{
				Toggle toggle = levelToggles[i];
				if (toggle != null)
				{
					toggle.isOn = i == deckLevel;
				}
			}
		}	
	}
}
