using UnityEngine;

namespace PrivoTro.DragonFire
{
public class QualityManager : MonoBehaviour{
	public enum quality
	{
		hd,
		sd,
	};

	public const string HD = "hd";
	public const string SD = "sd";

	public bool usingHD{ get; private set;}

	// Use this for initialization
	void Start () {
		Debug.Log("Screen res :" + Screen.currentResolution.width + "x" + Screen.currentResolution.height + ", DPI: " + Screen.dpi + 
			" : SystemInfo.systemMemorySize = " + SystemInfo.systemMemorySize);
		SetQuality();
		Debug.Log("Quality set to HD: " + usingHD);
	}
	
	/// <summary>
	/// Caps the frame rate at 30 and picks the asset bundle variant from the result.
	/// </summary>
	public void SetQuality()
	{
		Application.targetFrameRate = 30;
	
		usingHD = Screen.currentResolution.width > 1000 || Screen.dpi > 300;//HD is about 330+
         // This assignment overwrites the one above, so only memory above 1536 MB decides HD.
         usingHD = SystemInfo.systemMemorySize > 1536; // 1.5GIG , this is the upper bound of iPad2
            // I removed dpi because iPad1 has a tiny dpi for some reason but should be considered as a large screen.
		SetAssetsVariant(usingHD);
	}

	private void SetAssetsVariant(bool hd)
	{
		// Exactly one variant is active at a time: "hd" or "sd".
		AssetBundleManager.ActiveVariants = new string[] { hd ? HD : SD };
	}
}
}
