/*
 * Supplies avatar data: gear and avatar piece configs, skin colour, gender, one gear's
 * customization by id, a gear type's colour item, and a prewarm flag.
 */
using System.Collections.Generic;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public interface IGearDataSource
{
	#region Public methods

	List<GearConfig> GetGearConfig();

	List<AvatarPieceConfig> GetAvatarCustomization();
		
	Color GetSkinColor();

    Gender GetGender();

    GearCustomizationData GetGearCustomization(string gearId);

	ItemId GetAvatarPieceColor(GearType forType);

	bool ShouldPrewarm();

	#endregion
}	
/*! @} */
}
