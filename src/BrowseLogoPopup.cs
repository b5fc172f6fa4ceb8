/*
 * Shows a popup that lists every team logo from TeamConfigs.Logos and closes itself as soon as an
 * "OnTeamLogoSelected" message arrives, playing a back sound. The list is rebuilt on each
 * activation, and the message listener is removed only when the popup is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class BrowseLogoPopup : Popup 
	{
    public ScrollList logoScrollerList;
    public DragonFireText titleText;

    public override void OnActivate(object param)
    {
      // Clearing first keeps entries from an earlier activation from being listed twice.
      logoScrollerList.Clear();
      foreach (KeyValuePair<int, string> pair in TeamConfigs.Logos)
      {
        logoScrollerList.AddListEntry(pair);
      }
      Messenger<int>.AddListener("OnTeamLogoSelected", LogoSelected);
      titleText.Text = LocalizationManager.Instance.GetText("DF_POPUP_SELECT_LOGO");
			base.OnActivate (param);
    }

    public override void OnDestroy()
    {
      Messenger<int>.RemoveListener ("OnTeamLogoSelected", LogoSelected);
      base.OnDestroy();
    }

    /// <summary>
    /// The selected id is not used here; any selection just closes the popup.
    /// </summary>
    public void LogoSelected(int logoId)
    {
      Pop();
    }

    public override void Pop()
    {
      base.Pop();
      DragonFireSound.PlaySoundEvent(this, "Play_PVP_BACK");
    }
	}
}
