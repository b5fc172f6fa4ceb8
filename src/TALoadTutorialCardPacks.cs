/*
 * Asks the store to load its tutorial category; if that call returns false, the step cannot exit
 * until a StoreCategoryLoaded message arrives.
 */
namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Load tutorial card packs
	/// </summary>
	public class TALoadTutorialCardPacks : TABehaviour<TutorialLoadTutorialCardPacksDef>
	{
		
	}
	
	[System.Serializable]
	public class TutorialLoadTutorialCardPacksDef : TutorialDef
	{
		protected override void ActivateInstantly()
		{
			var storeCategoryLoaded = PrivoTro.DragonFire.Store.Instance.LoadCategory(StoreConstants.Category.Tutorial);
			if (!storeCategoryLoaded)
			{
				var d = new TutorialMessageRequirement("StoreCategoryLoaded", true);
				exitRequirements.Add(d);
			}
		}
	}
}
