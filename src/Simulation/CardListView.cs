/*
 * Lists cards as CardModel rows and filters them by typed name text, by a card Id, or by the boss
 * and visibility switches. FilterBy and the two switch setters store their state and call
 * UpdateItems, which applies FilterDelegate to each row view. Add and remove clicks arrive from
 * CardItemView and are passed on through the OnCardAdd and OnCardRemove callbacks, which the
 * list's owner sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	public class CardListView : ListView<CardModel, CardItemView>
	{
		public CardListView()
		{
			filter = FilterDelegate;
		}

		[SerializeField]
		private bool _showAll;
		public bool showAll
		{
			get { return _showAll; }
			set
			{
				_showAll = value;
				UpdateItems();
			}
		}
		
		[SerializeField]
		private bool _showBosses;
		public bool showBosses
		{
			get { return _showBosses; }
			set
			{
				_showBosses = value;
				UpdateItems();
			}
		}
		
		private List<CardConfig> _cardConfigs;
		private List<CardConfig> cardConfigs
		{
			get 
			{
				// The list is built on first use from the values of CardConfigs.GetCardConfigs()
				// and then kept.
				return _cardConfigs ?? (
					_cardConfigs = 
					CardConfigs.GetCardConfigs().Select(c => c.Value).ToList()
				);
			}
		}
		
		public void Init(IEnumerable<CardConfig> cardConfigs)
		{
			Init(cardConfigs.Select(config => new Card(config)));
		}
		
		public void Init(IEnumerable<Card> cards)
		{
			base.Init(cards.Select(
				card => new CardModel
				{
					card = card
				}));
		}
		
		public void InitWithAllTheCards()
		{
			Init(cardConfigs);
		}
		
		private string searchFilter;
		private int? cardNumber;
		
		public void FilterBy(string filter)
		{
			int number;
			// Text that parses as an integer selects by card Id, so "12" keeps only the card with
			// Id 12, while "12a" searches names. An empty string clears both filters, so the
			// switches decide.
			if (int.TryParse(filter, out number))
			{
				cardNumber = number;
				searchFilter = null;
			}
			else
			{
				cardNumber = null;
				searchFilter = filter;
			}
			UpdateItems();
		}

		public virtual bool FilterDelegate(CardItemView view)
		{
			CardModel model = view.model;
			// A name search bypasses the boss and visibility switches. The match is
			// case-insensitive, and since cardName starts with the Id, the Id text can match too.
			if (!string.IsNullOrEmpty(searchFilter))
			{
				return !string.IsNullOrEmpty(model.cardName) && model.cardName.IndexOf(searchFilter, System.StringComparison.InvariantCultureIgnoreCase) >= 0;
			}
			return FilterDelegate(model.card);
		}
		
		public virtual bool FilterDelegate(Card card)
		{
			if (cardNumber != null)
			{
				return card.config.Id == cardNumber.Value && cardNumber != null;
			}
			
			if (card == null)
				return false;

			// Bosses depend only on showBosses. Other cards need showAll unless their config is
			// Visible.
			if (card.config.isBoss)
			{
				if (!showBosses)
					return false;
			}
			else if (!showAll && !card.config.Visible)
			{
				return false;
			}
			return true;
		}
		
		public Action<CardListView, Card> OnCardAdd;
		public Action<CardListView, Card> OnCardRemove;
		
		public virtual void CardAdd(CardItemView view)
		{
			if (OnCardAdd != null)
			{
				OnCardAdd(this, view.model.card);
			}
		}
		
		public virtual void CardRemove(CardItemView view)
		{
			if (OnCardRemove != null)
			{
				OnCardRemove(this, view.model.card);
			}
		}
	}
}
