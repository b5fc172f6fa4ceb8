/*
 * Holds the iOS App Store identifier as a compile-time string.
 */
namespace PrivoTro.DragonFire
{
    using UnityEngine;

    public static class Constants
    {
        public const string IOSAppStoreID = "YOUR_IOS_APP_STORE_ID";
    }
}
