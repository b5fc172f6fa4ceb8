/*
 * Writes build and version text into the Text on this object. Simplified mode shows only the app
 * version and the game build string. Otherwise the full string appears when detailed info is
 * enabled, and the object is hidden when it is not. Update checks once per whole second of fixed
 * time and rebuilds the text when any tracked version value changed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{

public class BuildVersionInfo : MonoBehaviour
{
	public bool simplified;

	private uint previousTick;
	private string prevAssetBundle = string.Empty;
	private int prevAssetBundleVer = 0;
	private string prevGameVersion = string.Empty;

	private void Awake()
	{
		UpdateVersionInfo ( );
	}

	public void UpdateVersionInfo()
	{
		Text text = GetComponent< Text >();
		string m_strDebugDisplay = Debug.isDebugBuild ? "DEBUG" : "RELEASE";
		if( !Debug.isDebugBuild && AutoBuilderVersion.EnableCheats )
		{
			m_strDebugDisplay += " (CHEATS)";
		}
		
		if (simplified)
		{
			gameObject.SetActive(true);
			// Simplified mode shows the text regardless of the detailed-info flag.
			text.text = string.Empty + Application.version + " " + OnlineConfiguration.gameBuildString;
		}
		else
		{
			if( AutoBuilderVersion.EnableDetailedVersionInfo )
			{
				if( AutoBuilderVersion.IsAutoBuilderVersion || this != null )
				{
					gameObject.SetActive(true);

					string displayVersion = AutoBuilderVersion.BuildVersion;
					// Example: build "A", bundle build "B" and bundle version 7 yield "A/B_7".
					// When both builds match, only "A_7" appears.
					if( AutoBuilderVersion.BuildVersion != AutoBuilderVersion.BuildAssetBundleVer )
					{
						displayVersion += "/" + AutoBuilderVersion.BuildAssetBundleVer;
					}

					displayVersion = displayVersion + "_" + OnlineConfiguration.assetBundleVersion;

					if (!string.IsNullOrEmpty(AutoBuilderVersion.BuildAssetBundleDate))
					{
						displayVersion = displayVersion + " (" + AutoBuilderVersion.BuildAssetBundleDate + ")";
					}	

					displayVersion = displayVersion + " " + m_strDebugDisplay + " v" + Application.version + " build " + OnlineConfiguration.gameBuildString;
					
					text.text = displayVersion;
					return;
				}
			}
			
			// Reached when detailed info is off; the object is hidden and the text cleared.
			gameObject.SetActive(false);
			text.text = string.Empty;
		}
	}
	
	// it is possible that Awake does not get right build numbers and we need to periodically update them.
	private void Update()
	{
		float fixedTime = Time.fixedTime;
		// Truncating to whole seconds limits the comparison below to once per elapsed second.
		uint fixedSeconds = (uint)fixedTime;

		if (fixedSeconds != previousTick)
		{
			// Refreshes only when one of the three values differs from the one recorded at the
			// last refresh.
			if (prevAssetBundle != AutoBuilderVersion.BuildAssetBundleVer ||
				prevAssetBundleVer != OnlineConfiguration.assetBundleVersion ||
				prevGameVersion != OnlineConfiguration.gameBuildString)
			{
				prevAssetBundle = AutoBuilderVersion.BuildAssetBundleVer;
				prevAssetBundleVer = OnlineConfiguration.assetBundleVersion;
				prevGameVersion = OnlineConfiguration.gameBuildString;
				UpdateVersionInfo();
			}

			previousTick = fixedSeconds;
		}
	}
}

}
