/*
 * Keeps a crash log file, named by KEY, in the app's persistent data folder, plus a matching crash
 * flag in PlayerPrefs. Construction writes a device-info header, but only when no file exists yet.
 * Later WriteAllText calls append log entries after that header. The flag is an int stored under
 * the same key and reads back as true for any value above zero.
 */
using System.Text;
using System.IO;
using UnityEngine;
namespace PrivoTro.DragonFire
{
    public class CrashFileManager
    {
        public CrashFileManager()
        {
            CreateFile();
        }

        /// <summary>
        /// Used both as the log file name and as the PlayerPrefs key for the crash flag.
        /// </summary>
        private static readonly string KEY = "CrashLog";
        private static readonly string PATH = Application.persistentDataPath + "/" + KEY;

        public string ReadAllText()
        {
            // A missing file reads as an empty string rather than throwing.
            return !File.Exists(PATH) ? string.Empty : File.ReadAllText(PATH);
        }

        public void WriteAllText(string text)
        {
            if (File.Exists(PATH))
                File.AppendAllText(PATH, text);
            else
                File.WriteAllText(PATH, text);
        }

        private void CreateFile()
        {
            if (File.Exists(PATH))
                return;
            File.WriteAllText(PATH, GetUserInfo());
        }

        private string GetUserInfo()
        {
            StringBuilder info = new StringBuilder();
            info.Append("!!---------------- Device Info ----------------!!").AppendLine().AppendLine();
            info.Append("DeviceID: " + SystemInfo.deviceUniqueIdentifier).AppendLine();
            info.Append("Package Name: " + Application.bundleIdentifier).AppendLine();
            info.Append("Version: " + Application.version).AppendLine();
            info.Append("Version Code: " + NativeTools.Instance.GetVersionCode()).AppendLine();
            info.Append("Platform: " + Application.platform).AppendLine();
            info.Append("OS: " + SystemInfo.operatingSystem).AppendLine();
            info.Append("Device Model: " + SystemInfo.deviceModel).AppendLine();
            info.Append("SystemMemory Size: " + SystemInfo.systemMemorySize).AppendLine();
            info.Append("OS: " + SystemInfo.operatingSystem).AppendLine();
            info.Append("!!---------------- ******** ----------------!!").AppendLine().AppendLine();
            return info.ToString();
        }

        /// <summary>
        /// The header is written only at construction, so after deletion the next WriteAllText
        /// starts a file without it.
        /// </summary>
        public void DeleteFile()
        {
            if (File.Exists(PATH))
                File.Delete(PATH);
        }

        public void SetCrashStatus(bool value)
        {
            // Convert.ToInt32 stores true as 1 and false as 0.
            PlayerPrefs.SetInt(KEY, System.Convert.ToInt32(value));
        }

        public bool LoadCrashStatus()
        {
            return PlayerPrefs.GetInt(KEY, 0) > 0;
        }
    }
}
