/*
 * Builds dropdown options lazily, one per enum value, each labeled with the value's name, in the
 * order Enum.GetValues returns them, which is by underlying value.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;


namespace PrivoTro.DragonFire {
    public static class UIExtensions {
        public static IEnumerable<Dropdown.OptionData> OptionsFromEnum<T>() {
            foreach( var v in Enum.GetValues( typeof( T ) ) )
                yield return new Dropdown.OptionData( v.ToString() );
        }
    }
}
