/*
 * Shows or hides a map HUD element by removing or adding a TutorialHiddenMapHudElementTag
 * component on it. It then has the map's button handler reapply UI elements for the current map
 * mode.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Shows or hides a map hud element
	/// </summary>
	public class TAMapHudControl : TABehaviour<TutorialTAMapHudControlDef>
	{

	}

	[System.Serializable]
	public class TutorialTAMapHudControlDef : TutorialDef
	{
		public OverlayElement menuHudElement;
		public bool enabled = false;

		override protected void ActivateInstantly()
		{
			var obj = menuHudElement.GetObject();

			if (enabled) {
				var hiddenTag = obj.GetComponent<TutorialHiddenMapHudElementTag>();
				if (hiddenTag != null) {
					hiddenTag.enabled = false;
					UnityEngine.Object.Destroy(hiddenTag);
				}
			} else {
				obj.GetOrAddComponent<TutorialHiddenMapHudElementTag>();
			}
			SingletonMonoBehaviour<MapManager>.Instance.buttonHandler.ShowUIElements(SingletonMonoBehaviour<MapManager>.Instance.currentMode);
		}
	}
}
