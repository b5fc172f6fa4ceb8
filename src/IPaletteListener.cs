/*
 * Listener for palette colour presses that also supplies a default colour scale.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /*! @ingroup DF
 *  @{ */
    public interface IPaletteListener
    {

        void OnPressColor(OutfitPaletteColor color);
        Vector3 GetDefaultColorScale();
    }
}
/*! @} */
