using UnityEngine;

using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
public class MapState : MenuState
{
		public MapState ()
		{

		}
	
	public override void OnActivate(object param)
	{
		OnDemandSingletonMonoBehaviour<InGameNewsManager>.Instance.ShowInGameNews ();
		DragonFireSound.PostEvent("PlayAmbMenuVillage");
		
		AssetBundleVersionCheck.LoadAssetBundleVersion(false);
		AssetBundleVersionCheck.CheckAssetBundleVersionChange();
	}

	
	public override void OnBackKeyPressed()
	{
		if (MapManager.mapMode != MapMode.MainMenuView)
		{
			SingletonMonoBehaviour<MapManager>.Instance.OnBackButtonPressed();
		}
		else
		{
			ShowExitConfirmationPopup();
		}
	}

	private void ShowExitConfirmationPopup()
	{
		UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
		confirmation.Message = LocalizationManager.Instance.GetText("DF_EC_DESCRIPTION");
		confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_EC_YES");
		confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_EC_NO");
		confirmation.ButtonTwoClickAction = OnExitYesClick;
		
		UIUtils.ShowUserConfirmationPopup(confirmation);
	}

	private void OnExitYesClick()
	{
		Application.Quit();
	#if UNITY_EDITOR
		UnityEditor.EditorApplication.isPlaying = false;
	#endif
	}
	
	public override void OnFocus(bool focus) 
	{
		base.OnFocus(focus);
		if (focus)
		{
			Music bgm = Music.Instance;
			string musicStateName = string.Format ("Village_{0}", ThemeUtil.GetThemeFromEpisodeIndex(SingletonMonoBehaviour<MapManager>.Instance.currentEpisodeIndex));
			
			bgm.SetState(musicStateName);

			// refresh offer button
			if(MapManager.mapMode == MapMode.MainMenuView) {
				Messenger.Broadcast("UpdateOfferButton");	
			}
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		DragonFireSound.PostEvent("StopAmbMenuVillage");
	}
}
}
