/*
 * Depth-first search of a transform hierarchy for a descendant by name.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    public static class TransformExtensions {
        /// <summary>
        /// At each level Find checks the direct children first, then the search descends into each
        /// child in turn and returns the first match, or null if there is none.
        /// </summary>
        public static Transform FindDeepChild( this Transform parent, string name ) {
            var t = parent.Find( name );
            if( t != null ) return t;
            foreach( Transform child in parent ) {
                t = FindDeepChild( child, name );
                if( t != null ) return t;
            }
            return null;
        }
    }
}
