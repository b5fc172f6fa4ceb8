/*
 * Menu state that rebuilds its SettingsMenu on every activation, opens the credits popup as a
 * child state, and pops itself on the home button or back key.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class SettingsMenuState : MenuState {

		public SettingsMenu settings;

		public override void OnActivate(object param)
		{
			base.OnActivate(param);
            settings.InitializeSettingsMenu();
		}
		
		public void OnCreditsButtonClick()
		{
			PushChild("SettingsCreditsPopup");
		}

        public override void OnBackKeyPressed()
        {
            OnHomeButtonClick();
        }

		public void OnHomeButtonClick()
		{
			Pop();
		}
	}
}
