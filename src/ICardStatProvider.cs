/*
 * Provider asked for power statistics through a passed CardStatConfigs object.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface ICardStatProvider
{
	#region Public methods

	void GetPowerStats(CardStatConfigs statConfigs);

	#endregion
}
/*! @} */
}
