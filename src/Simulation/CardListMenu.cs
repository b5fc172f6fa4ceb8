/*
 * Menu that shows a card list set up from an Options object passed on activation, and throws when
 * activated with anything else.
 */
using System;
using System.Collections.Generic;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire.Simulation
{
	public class CardListMenu : MenuState
	{
		/// <summary>
		/// The add and remove callbacks are handed straight to the list view.
		/// </summary>
		public class Options
		{
			public List<Card> collection;
			public Action<CardListView, Card> OnCardAdd;
			public Action<CardListView, Card> OnCardRemove;
			public Func<Card, bool> Filter;
		}

		public CardListView cardListView;

		public override void OnActivate (object param)
		{
			base.OnActivate (param);

			if (param is Options)
			{
				var options = param as Options;
				cardListView.OnCardAdd = options.OnCardAdd;
				cardListView.OnCardRemove = options.OnCardRemove;
				
				if (options.Filter != null)
				{
					// The caller's filter is combined with the view's own FilterDelegate, so a
					// card shows only if both accept it.
					cardListView.SetFilter((CardItemView itemView) => {
						return options.Filter(itemView.model.card) && cardListView.FilterDelegate(itemView);
					});
				}
				else
				{
					cardListView.SetFilter(cardListView.FilterDelegate);	
				}

				// A null collection shows every card instead.
				if (options.collection != null)
				{
					cardListView.Init(options.collection);
				}
				else
				{
					cardListView.InitWithAllTheCards();
				}
			}
			else
			{
				throw new Exception("No options provided to CardListMenu");
			}
		}
	}
}
