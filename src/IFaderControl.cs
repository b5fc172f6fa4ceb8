/*
 * Callback that receives a menu fader's new state when it changes.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IFaderControl
{
	#region Public methods

	void OnStateChanged(MenuFader.State newState);

	#endregion
}
/*! @} */
}
