/*
 * Base class of the native tool layer, giving a no-op body or a fixed fallback value for every
 * operation so callers can use it on any platform; NativeToolsAndroid overrides most members to
 * reach Java code. Fallbacks answer optimistically: GPS, notifications, storage permission and
 * licensing report true, a crash is never reported, and device strings read Unknown. SendEmail,
 * DisplayQueuedMessages and ReportAchievement are not overridden in the Android class, so they do
 * nothing there either.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class NativeToolsBase
    {

        /// <summary>
        /// AskForSettings in the Android class passes these as integers, so changing a value
        /// changes what the native side receives.
        /// </summary>
        public enum CallBackCodes
        {
            NOTIFICATION_CODE = 1,
            STORAGE_PERMISSION_CODE = 2
        }

        public bool IsMessageOnScreen;

        /// <summary>
        /// Set by GetGeoLocation and AskForGPS in the Android class, and holds only the latest
        /// callback.
        /// </summary>
        public GeoFencing.OnCountryReceived OnContryReceivedFromNative;

        public virtual void GetGeoLocation(GeoFencing.OnCountryReceived callback)
        {
        }

        public virtual bool IsGPSEnabled()
        {
            return true;
        }

        public virtual void ResetAchievements()
        {
        }

        public virtual void AddCertificate(string cert)
        {
        }

        public virtual void AskForGPS(GeoFencing.OnCountryReceived callback)
        {
        }
        public virtual void SimulateNativeCrash()
        {
        }

        public virtual string GetVersionCode()
        {
            // Readable text returned instead of a version code, so callers never get null here.
            return "Not Applicable(Available for Android Only)";
        }

        public virtual void ShowAlertBox(string title, string message)
        {
        }

        public virtual bool WasGameCrashed()
        {
            return false;
        }

        public virtual void SendEmail(string Title, string Message, string Recipent)
        {
        }

        public virtual void DisplayQueuedMessages(GameObject go)
        {
        }

        public virtual void OpenUrl(string url,string closeCriteria,float autocloseafter , long timeoutSecs , string errorMessage = "")
        {
        }

        public virtual void OpenCSTS(string cstsuid, string country, string language, bool payer, string ingameplayerid, string environment, string misc = "")
        {
        }

        public virtual void ShowToastMessage(string message, bool longer = false)
        { 
        }

        public virtual bool IsNotificationEnabled()
        {
            return true;
        }

        public virtual void AskForSettings(CallBackCodes code)
        {
        }

        public virtual void AskForPermission(string permission)
        {
        }

        public virtual void PlayMovie(string path, bool loop , int type , bool skiponinput = true,int displayType = 0, bool disableCloseButton = true)
        {
        }

        public virtual bool IsMoviePlayerActive()
        {
            return false;
        }
        public virtual void PauseMovie()
        {
        }
        public virtual void ResumeMovie()
        {
        }
        public virtual void StopMovie()
        {
        }

        public virtual bool IsGameLicensed()
        {
            return true;
        }

        public virtual bool IsHaveStoragePermission()
        {
            return true;
        }

        public virtual void ShareImage(string imagePath , string title = "Share to", string subject = "", string text = "")
        {

        }

        public virtual float GetAvailableDiskSpace()
        {
            // Fixed placeholder values (4000 here, 10 for usage) are returned where no native
            // measurement exists; they are not read from the device.
            return 4000f;
        }

        public virtual string GetDeviceInfoForCSTS()
        {
            // Empty rather than null, so callers can append it without a null check.
            return string.Empty;
        }

        public virtual float GetApplicationDiskSpaceUsage()
        {
            return 10f;
        }

        public virtual string GetDeviceManufacturer()
        {
            return "Unknown";
        }

        public virtual void ReportAchievement(string achievementID, float totalProgress, float currentProgress, bool showsCompletionBanner = true)
        {
        }

        public virtual string GetAdvertisingId()
        {
            return "Unknown";
        }

        public virtual string GetSystemLanguage()
        {
            return "Unknown";
        }


    }
}
