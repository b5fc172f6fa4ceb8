/*
 * Shows one card row in a card list: its name colored by visibility or boss status, a short level,
 * sticker and duplicate line, and an alternating background. Button handlers either open the
 * card's tech tree menu or pass add and remove to the owning CardListView through the model's
 * listView; if that list is not a CardListView, nothing happens.
 */
using UnityEngine.UI;
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	public class CardItemView : View<CardModel>
	{
		public Text cardName;
		public Image background;
		public Text info;
		
		public void OpenTechTree()
		{
			Messenger<string, object>.Broadcast("InSceneMenuState", "SimpleTechTreeMenu", model.card);
		}
		
		public void Add()
		{
			CardListView cardListView = model.listView as CardListView;
			if (cardListView != null)
			{
				cardListView.CardAdd(this);
			}
		}
		
		public void Remove()
		{
			CardListView cardListView = model.listView as CardListView;
			if (cardListView != null)
			{
				cardListView.CardRemove(this);
			}
		}

		public override void UpdateView(int pos, CardModel model)
		{
			base.UpdateView(pos, model);
			
			if (model != null && model.card != null)
			{
				CardConfig config = model.card.config;
				cardName.text = model.cardName;
				// Hidden cards are gray and visible ones black; a boss then overrides either color
				// with blue.
				cardName.color = config.Visible ? Color.black : Color.gray;
				
				if (config.isBoss)
				{
					cardName.color = Color.blue;
				}
				
				var starLevel = model.card.starLevel;
				var stickers = model.card.techTree == null ? 0 : model.card.techTree.GetNumStickeredSlots();
				var duplicates = model.card.ClampDuplicates (model.card.duplicateCount);
				var requiredDuplicates = model.card.duplicatesForEvolving;
				if (info != null)
				{
					// Duplicates are clamped by the card before display. For example, star level
					// 2, 3 stickered slots and 4 of 5 duplicates show "l:2 s:3 d:4/5".
					info.text = string.Format("l:{0} s:{1} d:{2}/{3}", starLevel, stickers, duplicates, requiredDuplicates);
				}
				
				background.color = (pos % 2) == 0 ? TestBattleConfig.EvenBg : TestBattleConfig.OddBg;
			}
			else
			{
				cardName.text = string.Empty;
			}
		}
	}
}
