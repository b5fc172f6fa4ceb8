/*
 * Adjusts the board game store menu on activation: it optionally enables or disables the menu's
 * ScrollRect, then steps its ScrollViewSnap left or right once for each configured MoveScroller,
 * each at its own snap speed.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialBoardGameStoreControlDef : TutorialDef
	{
		public MoveScroller[] scrolls;

		/// <summary>
		/// None leaves the ScrollRect's enabled state untouched.
		/// </summary>
		public ScrollActive enableScrolling = ScrollActive.None;

		protected override void ActivateInstantly()
		{
			{
				MenuState state = MenuManager.instance.GetLoadedMenuState("BoardGameStoreState");
				
				EnableScrolling(state);

				MoveScroll(state);
			}
		}

		private void MoveScroll(MenuState state)
		{
			var scroll = state.GetComponentInChildren<ScrollViewSnap>();
			
			float savedSpeed = scroll.snapSpeed;
			// Each entry calls prev or next once at its speed, so two Left entries step back
			// twice; any other direction does nothing. The original snap speed is put back after
			// the loop.
			foreach(MoveScroller moveScroll in scrolls) {
				scroll.snapSpeed = moveScroll.speed;
				if (moveScroll.direction == Direction.Left) {
					scroll.prev();
				} else if (moveScroll.direction == Direction.Right) {
					scroll.next();
				}
			}
			scroll.snapSpeed = savedSpeed;
		}

		private void EnableScrolling(MenuState state)
		{
			// Inactive children are searched too; if none is found, scrolling is left alone.
			ScrollRect scroll = state.GetComponentInChildren<ScrollRect>(true);
			if (scroll != null) {
				switch (enableScrolling) {
					case ScrollActive.Active:
						scroll.enabled = true;
						break;
					case ScrollActive.Inactive:
						scroll.enabled = false;
						break;
				}
			}
		}


		[System.Serializable]
		public class MoveScroller {
			public Direction direction = Direction.Left;
			public float speed = 0.0f;
		}

		public enum ScrollActive {
			Active,
			Inactive,
			None
		}
	}
}
