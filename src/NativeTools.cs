/*
 * Hands out a lazily created, platform-specific NativeToolsBase. Only Android gets an instance
 * (NativeToolsAndroid). On other platforms the field stays null, Instance returns null, and each
 * later get checks the platform again.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class NativeTools
    {
        public const string GEO_FENCING = "GeoFencing";
        public const string ALERT = "Alert";

        private static NativeToolsBase m_nativeToolsMgr;

        public static NativeToolsBase Instance
        {
            get
            {
                if(m_nativeToolsMgr == null)
                {
                    //Always create and invoke the correct method based on the plateform

                    if (Application.platform == RuntimePlatform.Android)
                    {
                        m_nativeToolsMgr = new NativeToolsAndroid();
                    }
                }
                return m_nativeToolsMgr;
            }

        }
    }
}
