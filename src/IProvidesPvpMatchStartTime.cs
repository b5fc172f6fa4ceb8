/*
 * Exposes a PvP match start time as a read-only double property.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IProvidesPvpMatchStartTime
{
	#region Properties

	double getMatchStartTime { get; }

	#endregion
}
/*! @} */
}
