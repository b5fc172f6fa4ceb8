/*
 * Android implementation of the native tools. Most overrides pass their arguments unchanged to
 * static methods of one Java helper class through JNI and return its result as the generic type
 * asked for. Geolocation instead calls an instance method on a second Java object. Both it and the
 * GPS prompt store the given callback in the inherited OnContryReceivedFromNative field for the
 * reply to use. Disk usage is computed in C# by walking the cache folder, and the system language
 * is reformatted on the way back.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class NativeToolsAndroid : NativeToolsBase
    {
        /// <summary>
        /// Both Java handles are static field initialisers, created once when the type is first
        /// used and shared by every instance. The argument order and types in each call must match
        /// the Java method signatures.
        /// </summary>
        static AndroidJavaClass nativeUtilsPlugin = new AndroidJavaClass("com.valdemex.dragonfireandroidplugin.utils.NativeAndroid");
        static AndroidJavaObject nativeNetworkUtilPlugin = new AndroidJavaObject("com.valdemex.dragonfireandroidplugin.location.NetworkUtil");

        public override void GetGeoLocation(GeoFencing.OnCountryReceived callback)
        {
            // Stored before the native call so the reply finds the callback whenever it arrives. A
            // second request replaces the first callback. The string returned by the call is
            // discarded.
            this.OnContryReceivedFromNative = callback;
            nativeNetworkUtilPlugin.Call<string>("_getGeoLocation");
        }

        /// <summary>
        /// Left empty, so on Android this does nothing, as in the base class.
        /// </summary>
        public override void ResetAchievements()
        {
        }

        public override bool IsGPSEnabled()
        {

            return nativeUtilsPlugin.CallStatic<bool>("_isGPSEnabled");
        }

        public override void AskForGPS(GeoFencing.OnCountryReceived callback)
        {
            this.OnContryReceivedFromNative = callback;
            nativeUtilsPlugin.CallStatic("_askForGPS");
        }

        public override void AddCertificate(string cert)
        {
            // ASCII encoding turns any non-ASCII character into '?', so the certificate text must
            // be plain ASCII to arrive intact.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(cert);
            nativeUtilsPlugin.CallStatic("_addCertificate", bytes);
        }

        public override string GetVersionCode()
        {
            return nativeUtilsPlugin.CallStatic<string>("_GetVersionCode");
        }

        public override void ShowAlertBox(string title, string message)
        {
            nativeUtilsPlugin.CallStatic("_alertBoxNormal", title, message);
        }

        public override bool WasGameCrashed()
        {
            return nativeUtilsPlugin.CallStatic<bool>("_WasGameCrashed");
        }

        public override void SimulateNativeCrash()
        {
            nativeUtilsPlugin.CallStatic("_simulateNativeCrash");
        }

        public override void OpenUrl(string url, string closeCriteria, float autocloseafter, long timeoutSecs, string errorMessage = "")
        {
            nativeUtilsPlugin.CallStatic("_OpenUrlinWebView", url, closeCriteria, autocloseafter, timeoutSecs, errorMessage);
        }

        public override void OpenCSTS(string cstsuid, string country, string language, bool payer, string ingameplayerid, string environment, string misc = "")
        {
            nativeUtilsPlugin.CallStatic("_OpenCSTS", cstsuid, country, language, payer, ingameplayerid, environment,misc);
        }

        public override void ShowToastMessage(string message, bool longer = false)
        {
            nativeUtilsPlugin.CallStatic("_ShowToastMessage", message, longer);
        }
        public override bool IsNotificationEnabled()
        {
            return nativeUtilsPlugin.CallStatic<bool>("_isNotificationEnabled");
        }

        public override void AskForSettings(CallBackCodes code)
        {
            // The enum is sent as its integer value; for example, STORAGE_PERMISSION_CODE arrives
            // as 2.
            nativeUtilsPlugin.CallStatic("_askForSettings", (int)code);
        }

        public override void PlayMovie(string path , bool loop ,int type ,bool skiponinput = true,int displayType = 0,bool disableCloseButton = true)
        {
            nativeUtilsPlugin.CallStatic("_PlayMedia", path,loop,type,skiponinput,displayType,disableCloseButton);
        }

        public override bool IsMoviePlayerActive()
        {
            return nativeUtilsPlugin.CallStatic<bool>("_IsVideoPlayerActive");
        }
        public override void PauseMovie()
        {
            nativeUtilsPlugin.CallStatic("_PauseMedia");
        }
        public override void ResumeMovie()
        {
            nativeUtilsPlugin.CallStatic("_ResumeMedia");
        }

        public override void StopMovie()
        {
            nativeUtilsPlugin.CallStatic("_StopMedia");
        }

        public override bool IsGameLicensed()
        {
            return nativeUtilsPlugin.CallStatic<bool>("_isGameLicensed");
        }

        public override bool IsHaveStoragePermission()
        {
            return nativeUtilsPlugin.CallStatic<bool>("_HaveStoragePermission");
        }

        public override void AskForPermission(string permission)
        {
            nativeUtilsPlugin.CallStatic("_askForPermission", permission);
        }

        public override void ShareImage(string imagePath , string title = "Share to",string subject = "",string text = "")
        {
            nativeUtilsPlugin.CallStatic("_ShareImageWithIntent", imagePath , title , subject , text);
        }

        public override float GetAvailableDiskSpace()
        {
            // The value comes straight from the Java side in whatever unit it returns, unlike
            // GetApplicationDiskSpaceUsage, which is converted to MB here.
            return nativeUtilsPlugin.CallStatic<float>("_GetAvailableDiskSpace");

        }

        public override float GetApplicationDiskSpaceUsage()
        {
            // Measures only the UnityCache folder under persistentDataPath, not the whole of the
            // app's storage.
            float useage = GetDrectorySize(new System.IO.DirectoryInfo(System.IO.Path.Combine(Application.persistentDataPath, "UnityCache")));
            // 1048576 is 1024 × 1024, so 5,242,880 bytes becomes 5.0.
            useage = useage / 1048576f; // this is the size in MB's
            return useage;
        }

        /// <summary>
        /// Recursively adds the lengths of all files in the folder and its subfolders. A folder
        /// that does not exist counts as 0, so a missing cache gives 0 MB.
        /// </summary>
        long GetDrectorySize(System.IO.DirectoryInfo dirInfo)
        {
            long size = 0;
            if (dirInfo.Exists)
            {
                foreach (System.IO.DirectoryInfo subInfo in dirInfo.GetDirectories())
                {
                    size += GetDrectorySize(subInfo);
                }

                foreach (System.IO.FileInfo fileInfo in dirInfo.GetFiles())
                {
                    if (fileInfo.Exists)
                    {
                        size += fileInfo.Length;
                    }
                }

            }
            return size;
        }

        public override string GetDeviceInfoForCSTS()
        {
            return nativeUtilsPlugin.CallStatic<string>("_GetDeviceInfoForCSTS");
        }

        public override string GetDeviceManufacturer()
        {
            return nativeUtilsPlugin.CallStatic<string>("_GetDeviceManufacturer");
        }
        public override string GetAdvertisingId()
        {
            return nativeUtilsPlugin.CallStatic<string>("_GetAdvertisingId");
        }

        public override string GetSystemLanguage()
        {
            string language = nativeUtilsPlugin.CallStatic<string>("_GetSystemLanguage");
            //return BCP47 language codes (https://tools.ietf.org/html/bcp47)
            //  as ISO639-1 language code followed by hyphen followed by ISO3166 alpha-2 country code
            
            if(!string.IsNullOrEmpty(language))
            {
                // Turns an underscore form such as en_US into en-US. Null or empty results are
                // returned unchanged.
                language = language.Replace('_', '-');
            }
            return language;
        }

    }
}
