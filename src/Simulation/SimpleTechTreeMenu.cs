/*
 * Tech tree menu for one card. Activation must pass a Card, which sets the heading text and
 * initialises the sticker and stat lists for that card.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimpleTechTreeMenu : MenuState
	{ 
		public TechTreeStickerListView stickerListView;
		public CardStatListView statListView;
		public Text techtreeText;

		public override void Awake ()
		{
			base.Awake ();

			// Any sticker change refreshes the whole stat list; the handler ignores the card and
			// coordinates it receives.
			stickerListView.OnStickerChange += (Card card, int x, int y) =>
			{
				statListView.UpdateItems();
			};
		}

		public override void OnActivate (object param)
		{
			base.OnActivate (param);

			if (param is Card)
			{
				Init(param as Card);
			}
			else
			{
				throw new Exception("No Card provided to SimpleTechTreeMenu");
			}
		}

		public void Init(Card card)
		{
			techtreeText.text = "TechTree: " + card.config.Id + ", " + card.config.NameKey;
			stickerListView.Init(card);
			statListView.Init(card);
		}
	}
}
