/*
 * Drives startup config loading from messenger events. Awake subscribes to the start and
 * asset-bundle messages. The start message either loads at once, when auto start is enabled, or
 * marks the splash screen ready so a user action can pick local or network assets. StartLoad runs
 * at most once, unsubscribes, parses buildings and stories, then hands off either to the meta
 * server or to a coroutine that loads the asset list and then each catalog in turn. ClearConfigs
 * resets the stores for a later reload.
 */
namespace PrivoTro.DragonFire {
	using UnityEngine;
	using System.Collections;

	public class ConfigLoader : MonoBehaviour {

		/// <summary>
		/// Fixed price table for special items, parsed by ItemConfigs at load instead of coming
		/// from a catalog.
		/// </summary>
		private const string SpecialItemsJson = @"{
			""SoftCurrency"":
			{
				""Price"":
				{
					""Amount"": 0.1,
					""Currency"": ""Hard"" 
				}
			},
			""HardCurrency"":
			{
				""Price"":
				{
					""Amount"": 0.5,
					""Currency"": ""Cash"" 
				}
			},
			""Key"":
			{
				""Price"":
				{
					""Amount"": 1,
					""Currency"": ""Hard"" 
				}
			},
			""CardPart"":
			{
				""Price"":
				{
					""Amount"": 2,
					""Currency"": ""Hard"" 
				}
			},
			""Sprocket"":
			{
				""Price"":
				{
					""Amount"": 1,
					""Currency"": ""Hard"" 
				}
			}
		}";

		/// <summary>
		/// The single default card pack, likewise fixed in code.
		/// </summary>
		private const string CardPackConfigJson = @"{
			""Default"":
			{
				""Cards"": [""Cartman"",""Ninja Token"",""Stan the Great"",""Poseidon Stan"",""Sharon"",""Astronaut Butters"",""Randy"",""Paladin Butters"",""Jesus"",""Tron Stan"",""Deckhand Butters"",""Tweek The Kid"",""Pocahontas Randy"",""Grand Wizard Cartman"",""Mage Craig"",""Lady McCormick"",""Fireball""]
			}
		}";

		public bool useServer = true;

		/// <summary>
		/// Set once by StartLoad and never cleared, so later calls return early.
		/// </summary>
		private bool loading = false;
		
		private void Awake() {
			Messenger.AddListener("StartConfigLoading", OnCanStartConfigLoad);
			Messenger.AddListener("ASSET_BUNDLES_CHANGED", OnAssetBundlesChanged);
		}

		private void Start(){
			Messenger<bool>.Broadcast("SetSplashScreenReady", false);
		}

		private void OnAssetBundlesChanged() {
			Messenger<bool>.Broadcast("SetSplashScreenReady", false);
		}

		/// <summary>
		/// A ready splash screen means loading waits for UseLocalAssets or UseNetworkAssets.
		/// </summary>
		private void OnCanStartConfigLoad() {
			if(AutoBuilderVersion.EnableAutoStart) {
				Messenger<bool>.Broadcast("SetSplashScreenReady", false);
				StartLoad();
			}
			else {
				Messenger<bool>.Broadcast("SetSplashScreenReady", true);
			}
		}

		public void UseLocalAssets() {
			Messenger<bool>.Broadcast("SetSplashScreenReady", false);
			useServer = false;
			StartLoad();
		}

		public void UseNetworkAssets() {
			Messenger<bool>.Broadcast("SetSplashScreenReady", false);
			useServer = true;
			StartLoad();
		}
		
		private void StartLoad(){
			if(loading) return;
			loading = true;
			
			// Unsubscribing stops later messages from toggling the splash screen after loading has
			// begun.
			Messenger.RemoveListener("StartConfigLoading", OnCanStartConfigLoad);
			Messenger.RemoveListener("ASSET_BUNDLES_CHANGED", OnAssetBundlesChanged);
			
			Messenger.Broadcast("ConfigLoadingDidBegin");
			// Building configs and stories are parsed before the branch, so both the server and the
			// local path get them.
			BuildingConfigs.FromCatalog();
			StoriesConfigs.FromCatalog();
			// Only the local path goes on into LoadConfigs here.
			if(useServer){
				MetaServer.Instance.LoadJSON();
			} else {
				LoadConfigs();
			}
		}
		
		private void LoadConfigs(){
			// Skips the coroutine once GameManagers reports its data as loaded.
			if(!GameManagers.Loaded){
				Debug.Log("Loading configs from asset bundles...");			
				StartCoroutine(LoadConfigsAsync());
			}
		}
		
		private IEnumerator LoadConfigsAsync(){

			if(AssetBundleManager.useServer){
				string serverPath = AssetUtils.GetServerPath();
				serverPath += "/AssetList_" + 
					AssetUtils.GetActivePlatformFolderForAssetBundles() + ".json";
				if(!AutoBuilderVersion.IsDistributionBuild){
					// Non-distribution builds fill the TOKEN and TIMESTAMP placeholders in the
					// URL.
					serverPath = serverPath.Replace("TOKEN", AssetUtils.GetToken()).Replace("TIMESTAMP", AssetUtils.GetTimeStamp());
				}

				
				WWW www = new WWW(serverPath);
				yield return www;
				
				
				// On a download error nothing is parsed and ConfigsLoaded stays false;
				// AssetLoadingFailed is broadcast instead.
				if(!string.IsNullOrEmpty(www.error)) {
					Debug.LogWarning("Failed to load configs: " + www.error);
					AssetBundleDownloader.SetDownloadingError(www.error, www.url);
					Messenger.Broadcast("AssetLoadingFailed");
					yield break;
				}
				
				OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FromJSON(www.text);
				Debug.Log("Configs loaded from server: " + serverPath);
			}
			else{
				
				TextAsset assetJSON = Resources.Load<TextAsset>("AssetList");
				OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FromJSON(assetJSON.text);
			
			}
			
			// The asset list is loaded first, then each catalog in turn; items and card packs come
			// from the constants above.
			PlayerConfig.BasicFromCatalog();
			CardConfigs.FromCatalog();
			ColorConfigs.FromCatalog();
			ItemConfigs.FromJSON(SpecialItemsJson);
			HeroEquippableItemConfigs.FromCatalog();
			PlayerConfig.FromCatalog();
			LevelConfigs.FromCatalog();
			CardPackConfigs.FromJSON(CardPackConfigJson);
			
			// ConfigsLoaded listeners run before the three scriptable-object Init calls below.
			OnDemandSingletonMonoBehaviour<GameManagers>.Instance.ConfigsLoaded = true;
			Messenger.Broadcast("ConfigsLoaded");

			SingletonScriptableObject<SceneSoundBanks>.Instance.Init();
			SingletonScriptableObject<SpawnerAnimationSounds>.Instance.Init();
			SingletonScriptableObject<NumericTextAnimatorData>.Instance.Init();
		}

		/// <summary>
		/// Empties the config stores and lowers the ConfigsLoaded flag; building configs and player
		/// config are not cleared here.
		/// </summary>
		public static void ClearConfigs(){
			CardConfigs.ClearConfigs();
			ColorConfigs.ClearConfigs();
			ItemConfigs.ClearConfigs();
			HeroEquippableItemConfigs.ClearConfigs();
			LevelConfigs.ClearConfig();
			CardPackConfigs.ClearConfig();
			StoriesConfigs.ClearConfigs();
			
			OnDemandSingletonMonoBehaviour<GameManagers>.Instance.ConfigsLoaded = false;
		}
	}
}
