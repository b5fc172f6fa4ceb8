using UnityEngine;

namespace PrivoTro.DragonFire
{
	/*! @ingroup DF_Subsystems
 *  @{ */
public interface IAssetBundleLoadVisualization
{
	#region Public methods

	// Called when load tracking is initialized and all references are made
	// setup visualization here
	void OnInit();

	// Called at every assetBundle load attempt to determine if this visualization instance can get started or not, e.g if its 6s till boss stuff will not be
	// interested in loads that are smaller than 1mb etc...
	bool CanStart();

	// Called when all bundle loads has been completed
	void OnBundleLoadDone();

	/// whether we can load scenes from asset bundle manager
	bool CanLoadScenes();

	#endregion
}	
/*! @} */
}
