/*
 * Deck list menu configured by an Options object on activation. It keeps the options so that, when
 * popped, it can save the view's deck and then call OnClose.
 */
using System;
using System.Collections.Generic;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire.Simulation 
{
	public class DeckListMenu : MenuState
	{
		public class Options
		{
			public List<Card> collection;
			public Action OnClose;
		}

		public DeckListView listView;

		/// <summary>
		/// This is set only in OnActivate, so Pop needs an earlier successful activation.
		/// </summary>
		Options options;

		public override void OnActivate (object param)
		{
			base.OnActivate (param);

			if (param is Options)
			{
				options = param as Options;
				
				if (options.collection != null)
				{
					listView.Init(ClientMetaGame.MetaPlayer, options.collection);
				}
				else
				{
					listView.InitWithAllTheCards();
				}
			}
			else
			{
				throw new Exception("No options provided to DeckListMenu");
			}
		}

		public override void Pop (object param)
		{
			base.Pop (param);

			// Save runs after base.Pop and before OnClose, so the callback sees the saved deck.
			listView.deck.Save();

			if (options.OnClose != null)
			{
				options.OnClose();
			}
		}
	}
}
