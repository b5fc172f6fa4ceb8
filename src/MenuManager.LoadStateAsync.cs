using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire
{
	public partial class MenuManager
	{
		/// <summary>
		/// Loads a pushed popup scene additively: built-in scenes straight from the build, the
		/// others through an AssetBundleLoader. The scene's MenuState claims this push in
		/// OnMenuStateLoaded; it is then stacked and activated, and its scene is unloaded when
		/// it is popped.
		/// </summary>
		private IEnumerator LoadStateAsync(MenuManager.PushData data)
		{
			this.loadingData.Add(data);
			if (BuiltInScenes.BuildInScenes.Contains(data.stateAssetName))
			{
				SceneManager.LoadSceneAsync(data.stateAssetName, LoadSceneMode.Additive);
			}
			else
			{
				new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>().LoadPopup(data.stateAssetName, data.param);
			}
			while (data.state == null)
			{
				yield return null;
			}
			this.loadingData.Remove(data);
			MenuState state = data.state;
			state.onPopAction = MenuState.OnPopAction.Destroy;
			this.AddToStack(state, data.parent, data.isSwitch);
			this.SetupCameras();
			this.ActivateState(state, data.param);
			Messenger<string>.Broadcast("EnteredMenuState", state.id);
			if (data.onLoad != null)
			{
				data.onLoad(state);
			}
		}
	}
}
