using System.IO;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Hands a saved image to the device's share sheet. Sharing needs storage access; without it
	/// the device is asked for it and nothing is shared this time.
	/// </summary>
	public class ShareImageUtils : OnDemandSingletonMonoBehaviour<ShareImageUtils>
	{
		public void ShareImage(string imagePath)
		{
			NativeToolsBase nativeTools = NativeTools.Instance;
			if (nativeTools == null || !File.Exists(imagePath))
			{
				Debug.LogWarning("Cannot share image " + imagePath);
				return;
			}
			if (!nativeTools.IsHaveStoragePermission())
			{
				nativeTools.AskForPermission("android.permission.WRITE_EXTERNAL_STORAGE");
				return;
			}
			nativeTools.ShareImage(imagePath);
		}
	}
}
