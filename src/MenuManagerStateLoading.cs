using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire
{
	public partial class MenuManager
	{
		/// <summary>
		/// Loads a pushed state's scene additively: built-in scenes straight from the build, the
		/// others through the popup AssetBundleLoader. The state that the scene registers through
		/// OnMenuStateLoaded is then stacked and activated; popped, it goes with its scene, as the
		/// next push loads the scene anew.
		/// </summary>
		private IEnumerator LoadStateAsync(MenuManager.PushData data)
		{
			this.loadingData.Add(data);
			if (BuiltInScenes.BuildInScenes.Contains(data.stateAssetName))
			{
				AsyncOperation async = SceneManager.LoadSceneAsync(data.stateAssetName, LoadSceneMode.Additive);
				async.allowSceneActivation = this.AllowSceneActivation(true);
				while (!async.isDone)
				{
					if (this.UpdateTransition(async.progress >= 0.9f, true))
					{
						async.allowSceneActivation = true;
					}
					yield return null;
				}
			}
			else
			{
				this.assetBundleLoader.LoadPopup(data.stateAssetName, data.param);
				while (!this.assetBundleLoader.isDone)
				{
					yield return null;
				}
			}
			while (data.state == null)
			{
				yield return null;
			}
			this.loadingData.Remove(data);
			data.state.onPopAction = MenuState.OnPopAction.Destroy;
			this.AddToStack(data.state, data.parent, data.isSwitch);
			this.SetupCameras();
			this.ActivateState(data.state, data.param);
			if (data.onLoad != null)
			{
				data.onLoad(data.state);
			}
			Messenger<string>.Broadcast("EnteredMenuState", data.state.id);
		}
	}
}
