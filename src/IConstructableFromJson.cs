/*
 * Two initialization contracts taking a JSON string; one is also given a tutorial action group
 * definition.
 */
namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IConstructableFromJsonActionGroup
{
	#region Public methods

	void InitFromJSON(string json, TutorialActionGroupDef actionGroupRef);

	#endregion
}

public interface IConstructableFromJsonManual
{
	#region Public methods

	void InitFromJSON(string json);

	#endregion
}
/*! @} */
}
