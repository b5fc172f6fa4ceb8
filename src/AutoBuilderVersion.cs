/*
 * Holds build-wide settings as public static fields that other code reads at runtime. The feature
 * and debug toggles start off, while build metadata such as version, asset bundle version, stream,
 * game variant and default server start with fixed values. All of them are mutable statics, so any
 * code can overwrite them before they are read.
 */
using PrivoTro.DragonFire;
using System;

public class AutoBuilderVersion : Object {

   public static bool IsAutoBuilderVersion = false;

    //Mobile is roughly the cheats-flag of Common DRAFI cheats
    public static bool EnableCheats = false;
    public static bool EnableUnlockAllButton = false;

    public static bool EnableDebugLogs = false;
    public static bool CanChooseGameServer = false;
    public static bool WaterMark = false;
    public static bool TouchVisualizer = false;
    public static bool EnableLoginButton = false;
    public static bool EnableTutorialToggle = false;

    // English localization with version numbers, signing info etc. Used on TestFlight.
    public static bool EnableDetailedVersionInfo = false;

    // Build settings, stream, version etc
	public static String BuildProvisioningProfile = "";
	public static String BuildSigningIdentity = "";
	public static String BuildVersion = "436121";
	public static String BuildAssetBundleVer = "436121";
	public static String BuildAssetBundleDate = "";
	/// <summary>
	/// HockeyAppLoader appends this value to a Resources path, so changing it changes which
	/// reporter prefab gets loaded.
	/// </summary>
	public static String BuildStream = "stable";
	public static String GameVersion = "Full";
	public static bool UseServerAssetBundles = true;
	public static bool IsDistributionBuild = true;
	public static string DefaultGameServer = "DRAFI_IP_LNCH_A";
    public static bool EnableAutoStart = true;
    public static bool UseFirstPartyGameLogin = true; //set to false in production
    public static bool EnableRatingPopup = true;
    public static bool EnableAchievements = true;
    public static bool EnableCardPackStore = true;
    public static bool EnableLanguageSelection = true;
    public static bool EnableRankRewards = true;
}
