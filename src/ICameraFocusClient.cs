/*
 * Callbacks received when a camera zoom in or zoom out completes.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface ICameraFocusClient
{
	#region Public methods

	void OnCameraZoomInComplete();
	void OnCameraZoomOutComplete();

	#endregion
}	
/*! @} */
}
