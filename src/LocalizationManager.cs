/*
 * Loads tab-separated localization tables and serves translated strings by key. It keeps one table
 * for the selected language and one for English as a fallback. LoadLanguage must run before
 * lookups: it reads the asset-bundle table and the Resources table, merges their rows into static
 * hashtables that map each key to its numeric line id and text, stores the key list and broadcasts
 * a language-changed message. GetText looks up the selected table, falls back to English outside
 * debug builds, and otherwise returns a MISSING marker. The active language comes from
 * PlayerPrefs, defaulting to the device language filtered by the supported list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using TMPro;


namespace PrivoTro.DragonFire
{
	using UnityEngine;

	/// <summary>
	/// Lazily created singleton that is not a MonoBehaviour, so its coroutine is run through the
	/// AssetManagement instance.
	/// </summary>
	public class LocalizationManager
	{
		/// <summary>
		/// Each value is the column index of that language's text in a tab-separated row, where
		/// column 0 holds the numeric line id and column 1 the key; English = 2 therefore reads the
		/// third column.
		/// </summary>
		public enum Lang {
			English = 2,
			French = 3,
			German = 4,
			Italian = 5,
			Japanese = 6,
			Korean = 7,
			Russian = 8,
			Spanish = 9,
			ChineseTraditional = 10,
			ChineseSimplified = 11,
			Brazilian = 12,
			NONE = 13
		};

		/// <summary>
		/// PlayerPrefs key under which the selected Lang is stored as its int value.
		/// </summary>
		private static readonly string PREF_KEY = "LANG";
		/// <summary>
		/// A translation cell holding exactly this marker is treated by GetText like an empty one.
		/// </summary>
		private const string defaultText = "NO_LOCA";
		/// <summary>
		/// Language read into the fallback table, from column 2.
		/// </summary>
		private const Lang masterLanguage = Lang.English;
		/// <summary>
		/// Recomputed on every read through GetLanguage, so a PlayerPrefs change shows at once, but
		/// the loaded tables change only on the next LoadLanguage.
		/// </summary>
		public Lang SelectedLanaguage
		{
			get
			{
				return GetLanguage();
			}
		}

		/// <summary>
		/// Values are boxed KeyValuePair&lt;int, string&gt; of line id and text; both tables are
		/// static and replaced whole by each LoadLanguage.
		/// </summary>
		private static Hashtable localizationTextHashTable = null;
		private static Hashtable masterLangLocalizationTextHashTable= null;

		/// <summary>
		/// Snapshot of the selected table's keys, taken at the end of LoadLanguage.
		/// </summary>
		private static string[] keys;

		private static LocalizationManager mInstance = null;

		/// <summary>
		/// Set by LoadLanguage even when neither text asset was found, in which case the tables are
		/// empty.
		/// </summary>
		public bool IsLanguageLoaded;
		private bool _isTmProFontUpdated = false;

		Font _mUnityfontArial;
		public Font UnityFont => _mUnityfontArial;

		TMPro.TMP_FontAsset _mTmProFont;
		public TMPro.TMP_FontAsset TMProFont => _mTmProFont;

		/// <summary>
		/// Cached once found; while null, each loading method tries again.
		/// </summary>
		private TextAsset gameLocalizationTextAsset;
		private TextAsset loadingLocalizationTextAsset;

		/// <summary>
		/// Arial comes from Unity's built-in resources, and the TextMeshPro font starts as the
		/// project default until UpdateTMproFont replaces it.
		/// </summary>
		private LocalizationManager()
		{
			_mUnityfontArial = Resources.GetBuiltinResource<Font>("Arial.ttf");
			if (_mTmProFont == null)
			{
				_mTmProFont = TMP_Settings.defaultFontAsset;
			}
		}


		/// <summary>
		/// Waits for the bundle holding the font asset to be prepared, then fetches the asset
		/// through its config; the done flag is set only after the fetch.
		/// </summary>
		IEnumerator Co_UpdateTMproFont()
		{
			string[] fontAssetsName = new string[] { "south park SDF" };

			yield return OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StartCoroutine(OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets(fontAssetsName, null));

			AssetConfig assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(fontAssetsName[0]);
			_mTmProFont = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<TMP_FontAsset>(assetConfig.Bundle, assetConfig.Name);

			_isTmProFontUpdated = true;
		}

		/// <summary>
		/// The flag is set only when the coroutine finishes, so it prevents restarts after the font
		/// has been swapped.
		/// </summary>
		public void UpdateTMproFont()
		{
			try
			{
				if (_isTmProFontUpdated == false)
				{
					OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StartCoroutine(Co_UpdateTMproFont());
				}
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		/// <summary>
		/// Japanese, Korean, both Chinese variants and any int read from PlayerPrefs that is not
		/// one of the named values return true; the listed Western languages and NONE return false.
		/// </summary>
		public bool IsAsianLanguageSelected()
		{
			switch (SelectedLanaguage)
			{
				case LocalizationManager.Lang.English:
				case LocalizationManager.Lang.French:
				case LocalizationManager.Lang.German:
				case LocalizationManager.Lang.Italian:
				case LocalizationManager.Lang.Russian:
				case LocalizationManager.Lang.Spanish:
				case LocalizationManager.Lang.Brazilian:
					return false;
				default:
					return (SelectedLanaguage != LocalizationManager.Lang.NONE) ? true : false;
			}
		}

		public static LocalizationManager Instance
		{
			get
			{
				if(mInstance == null)
				{
					mInstance = new LocalizationManager();
				}
				return mInstance;
			}
		}

		private void SaveLanguage(Lang lang)
		{
			PlayerPrefs.SetInt(PREF_KEY, (int)lang);
		}

		/// <summary>
		/// Brazilian maps to the generic Portuguese value; English, NONE and any unlisted value map
		/// to English.
		/// </summary>
		public SystemLanguage ConvertLangToSystemLanguage(Lang lang)
		{
		  switch(lang)
		  {
			case Lang.ChineseSimplified:
			  return UnityEngine.SystemLanguage.ChineseSimplified;
			case Lang.ChineseTraditional:
			  return UnityEngine.SystemLanguage.ChineseTraditional;
			case Lang.French:
			  return UnityEngine.SystemLanguage.French;
			case Lang.German:
			  return UnityEngine.SystemLanguage.German;
			case Lang.Italian:
			  return UnityEngine.SystemLanguage.Italian;
			case Lang.Japanese:
			  return UnityEngine.SystemLanguage.Japanese;
			case Lang.Korean:
			  return UnityEngine.SystemLanguage.Korean;
			case Lang.Brazilian:
			  return UnityEngine.SystemLanguage.Portuguese;
			case Lang.Russian:
			  return UnityEngine.SystemLanguage.Russian;
			case Lang.Spanish:
			  return UnityEngine.SystemLanguage.Spanish;
			case Lang.English:
			default:
			  return UnityEngine.SystemLanguage.English;
		  }
		}

		/// <summary>
		/// Outside play mode, or when language selection is disabled, this yields English;
		/// otherwise the saved choice wins and the platform language is the default when nothing is
		/// saved.
		/// </summary>
		private Lang GetLanguage() {
			Lang selectedlang = GetPlatformLanguage();

			if(Application.isPlaying && AutoBuilderVersion.EnableLanguageSelection)
			{
				return (Lang) PlayerPrefs.GetInt (PREF_KEY, (int)selectedlang);
			}

			return Lang.English;

		}

		//To return LocalizationManager.Lang's enum value
		public Lang GetPlatformLanguage()
		{

			Lang selectedlang = Lang.English; ;
			//Grab the current system langauge in UnityEngine.SystemLanguage enum
			var systemlang = Application.systemLanguage;

			switch (systemlang) {
				case SystemLanguage.Italian:
				selectedlang = Lang.Italian;
				break;
				case SystemLanguage.Japanese:
				selectedlang = Lang.Japanese;
				break;
				case SystemLanguage.Korean:
				selectedlang = Lang.Korean;
				break;
				case SystemLanguage.Portuguese:
					//Check in the platform api whether Brazilian Portuguese is selected, if not then default to English
					if(NativeTools.Instance.GetSystemLanguage() == "pt_BR" || NativeTools.Instance.GetSystemLanguage() == "pt-BR")
						selectedlang = Lang.Brazilian;
					else
						selectedlang = Lang.English;
				break;
				case SystemLanguage.Russian:
				selectedlang = Lang.Russian;
				break;
				case SystemLanguage.Spanish:
				selectedlang = Lang.Spanish;
				break;
				default:
                    // The inner switch sees the same value and covers the remaining supported
                    // languages; languages named in neither switch, such as Arabic, keep the
                    // English starting value.
                    switch (systemlang)
                    {
                        case SystemLanguage.English:
                            selectedlang = Lang.English;
                            break;
                        case SystemLanguage.French:
                            selectedlang = Lang.French;
                            break;
                        case SystemLanguage.German:
                            selectedlang = Lang.German;
                            break;
                        case SystemLanguage.ChineseTraditional:
                            selectedlang = Lang.ChineseTraditional;
                            break;
                        case SystemLanguage.ChineseSimplified:
                            selectedlang = Lang.ChineseSimplified;
                            break;
                    }
				break;
			}


			//If the platform detected language is not supported in our game code, then we default it back to English
			if (!SettingsMenu.supportedLanguages.Contains(selectedlang))
			{
				selectedlang = Lang.English;
			}

			return selectedlang;
		}

        /// <summary>
        /// Starts loading the bundle named by the "localization" asset config unless it is already
        /// loaded; LoadGameLocalizationTextAsset reads the table only when its bundle reports as
        /// loaded.
        /// </summary>
        public void LoadLocalizationBundle()
        {
            AssetConfig localizationBundle = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig("localization");

            if (!OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.IsAssetBundleLoaded(localizationBundle.Bundle))
            {
                OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.LoadAssetBundle(localizationBundle.Bundle, string.Empty);
            }
        }

		/// <summary>
		/// Returns false without saving or touching the tables when no AssetManagement instance
		/// exists. Otherwise the language is saved first, both tables are rebuilt, and rows from
		/// the Resources table are merged into those from the bundle table.
		/// </summary>
		public bool LoadLanguage(Lang lang)
		{
            if (!AssetManagement.HasInstance)
                return false;

            SaveLanguage(lang);

            // Fresh tables ensure keys from the previous language never survive; if the bundle
            // asset is missing they stay empty until the Resources merge.
            localizationTextHashTable = new Hashtable();
            masterLangLocalizationTextHashTable = new Hashtable();

			// Load the localization text from asset bundle
			if (gameLocalizationTextAsset == null)
			{
				LoadGameLocalizationTextAsset();
			}
				
			if (gameLocalizationTextAsset == null)
			{
				Debug.Log("Localization from asset bundle not found.");
			}
			else 
			{
				localizationTextHashTable.Clear();
				masterLangLocalizationTextHashTable.Clear();
				localizationTextHashTable = ReadLocalizationText (gameLocalizationTextAsset, lang);
				// The master table is read from the same asset using the English column, giving
				// GetText its fallback.
				masterLangLocalizationTextHashTable = ReadLocalizationText (gameLocalizationTextAsset, masterLanguage);
			}

			// Load the localization text from Resources folder
			if (loadingLocalizationTextAsset == null)
			{
				LoadLoadingLocalizationTextAssets();
			}

		    if (loadingLocalizationTextAsset == null)
			{
				Debug.Log(" Localization from Resources not found.");
			}
			else
			{
				localizationTextHashTable.Merge(ReadLocalizationText (loadingLocalizationTextAsset, lang));
				masterLangLocalizationTextHashTable.Merge(ReadLocalizationText (loadingLocalizationTextAsset, masterLanguage));
			}

			// Keys are copied after both merges, so they include Resources rows; with no assets
			// found the array is empty and GetKeys will try loading again.
			keys = new string[localizationTextHashTable.Count];
			localizationTextHashTable.Keys.CopyTo (keys, 0);

			IsLanguageLoaded = true;

			// Listeners get this only after the tables and keys are in place, so they can re-read
			// text straight away.
			Messenger.Broadcast("DragonFireOnlanguageChanged");

			return true;

		}

		/// <summary>
		/// Parses one tab-separated asset: the first line is a header, and each later row gives the
		/// line id in column 0, key in column 1, text in column (int)lang and comma-separated tags
		/// in the last column. Rows must have at least (int)lang + 1 columns. For a row
		/// "57\tDF_OK\tOK\tD'accord" read as French (3), key DF_OK maps to (57, "D'accord").
		/// </summary>
		private Hashtable ReadLocalizationText(TextAsset text, Lang lang, string[] tags = null) {
			var textHashTable = new Hashtable();
			var reader = new System.IO.StringReader(text.text);
			var key = null as string;
			var val = null as string;
			var count = 0;
			while (reader.Peek() >= 0)
			{
				string str = reader.ReadLine();
				//Skip the header line
				if (count == 0)
				{
					count++;
					continue;
				}
				// With tags, a row is kept only when one of its tags equals a requested tag
				// exactly; spaces around tags are not trimmed.
				if (tags != null)
				{
					var record = str.Split('\t');
					var itemtags = record[record.Length - 1].Split(',');
					if (itemtags.Intersect(tags).Any())
					{
						key = record[1];
						val = record[(int)lang];
					}
					else
					{
						continue;
					}
				}
				else
				{
					var record = str.Split('\t');
					key = record[1];
					val = record[(int)lang];
				}
				// Turns the two-character escape backslash-n stored in the sheet into a real
				// newline.
				val = val.Replace("\\n", "\n");

				int lineid = 0;
				bool tOuttryIdResult = false;
				// Rows whose first column does not parse as an integer are dropped here; the
				// column is split again from the raw line.
				tOuttryIdResult = int.TryParse(str.Split('\t')[0].Trim(), out lineid);

				if (!tOuttryIdResult)
				{
					continue;
				}

				KeyValuePair<int, string> idTextPair = new KeyValuePair<int, string>(lineid, val);

				if (key != null && val != null )
				{

					// The first row for a key wins; later duplicates are only logged.
					if (!textHashTable.ContainsKey (key)) {
						textHashTable.Add (key, idTextPair);
					} else {
						Debug.LogError ("Duplicate key in localization " + key);
					}

				}
				else
				{
					Debug.LogError ("key not found " + key);
				}

			}
			reader.Close();
			return textHashTable;
		}

		/// <summary>
		/// Loads the selected language on first use; if LoadLanguage returns false the array stays
		/// null, and if no asset was found it stays empty.
		/// </summary>
		public string[] GetKeys()
		{
			if(keys == null || keys.Length == 0)
			{
				LoadLanguage(SelectedLanaguage);
			}
			return keys;
		}

		/// <summary>
		/// Returns the column-0 id of the key in the selected table, or -1 with an error log for
		/// empty, unknown or not-yet-loaded keys.
		/// </summary>
		public int GetTextLineId(string key)
		{
			if (!string.IsNullOrEmpty(key) && localizationTextHashTable != null && localizationTextHashTable.ContainsKey(key))
			{
				return ((KeyValuePair<int, string>)localizationTextHashTable[key]).Key;
			}
			else
			{
				Debug.LogError("Localization Key Not Found : " + key);
				return -1;
			}
		}

		/// <summary>
		/// Reads the assets afresh for the current language, keeping only rows with a matching tag,
		/// and leaves the loaded tables untouched; Resources rows are merged after bundle rows.
		/// </summary>
		public Dictionary<string, KeyValuePair<int, string>> GetLocalizationStringsByTags(string[] tags)
		{
			var resultsDict = new Dictionary<string, KeyValuePair<int, string>>();

			Hashtable items = new Hashtable();

			// Load the localization text from asset bundle
			if (gameLocalizationTextAsset == null)
			{
				LoadGameLocalizationTextAsset();
			}

			if (gameLocalizationTextAsset == null)
			{
				Debug.Log("Localization from asset bundle not found.");
			}
			else
			{
				items = ReadLocalizationText(gameLocalizationTextAsset, SelectedLanaguage, tags);
			}

			// Load the localization text from Resources folder
			if (loadingLocalizationTextAsset == null)
			{
				LoadLoadingLocalizationTextAssets();
			}

			if (loadingLocalizationTextAsset == null)
			{
				Debug.Log(" Localization from Resources not found.");
			}
			else
			{
				items.Merge(ReadLocalizationText(loadingLocalizationTextAsset, SelectedLanaguage, tags));
			}

			foreach (object keyObj in items.Keys)
			{
				string key = (string)keyObj;
				var line = (KeyValuePair<int, string>)items[key];

				// Dictionary.Add throws on a repeated key, but the Hashtable keys copied here are
				// already distinct.
				resultsDict.Add(key, line);
			}
			return resultsDict;
		}

		/// <summary>
		/// Concatenates keys from both assets, so a key tagged in both appears twice; a missing
		/// asset contributes nothing.
		/// </summary>
		public List<string> GetLocalizationKeysInTags(string[] tags)
		{
			var results = new List<string>();
			// Load the localization text from asset bundle
			if (gameLocalizationTextAsset == null)
			{
				LoadGameLocalizationTextAsset();
			}

			if (gameLocalizationTextAsset == null)
			{
				Debug.Log("Localization from asset bundle not found.");
			}
			else 
			{
				results = GetLocalizationKeysInTags (gameLocalizationTextAsset, SelectedLanaguage, tags);
			}

			// Load the localization text from Resources folder
			if (loadingLocalizationTextAsset == null)
			{
				LoadLoadingLocalizationTextAssets();
			}
				
			if (loadingLocalizationTextAsset == null)
			{
				Debug.Log(" Localization from Resources not found.");
			}
			else
			{
				results.AddRange(GetLocalizationKeysInTags (loadingLocalizationTextAsset, SelectedLanaguage, tags));
			}
			return results;

		}

		/// <summary>
		/// Collects column-1 keys of rows whose tags match; the language column is not read, and
		/// with null tags no row is collected.
		/// </summary>
		private List<string> GetLocalizationKeysInTags(TextAsset text, Lang lang, string[] tags = null) {
			var textHashTable = new List<string>();
			var reader = new System.IO.StringReader(text.text);
			var key = null as string;
			var count = 0;
			while (reader.Peek() >= 0)
			{
				string str = reader.ReadLine();
				//Skip the header line
				if (count == 0)
				{
					count++;
					continue;
				}
				if (tags != null)
				{
					var record = str.Split('\t');
					var itemtags = record[record.Length - 1].Split(',');
					if (itemtags.Intersect(tags).Any())
					{
						key = record[1];
						if (key != null )
						{
							textHashTable.Add(key);

						}
						else
						{
							Debug.LogError ("key not found " + key);
						}
					}
					else
					{
						continue;
					}
				}
				
			}
			reader.Close();
			return textHashTable;
		}

		/// <summary>
		/// Resolution order is the requested table, then, outside debug builds, the English table,
		/// then a marker. In a debug build a key DF_X with line id 57 whose selected text is
		/// NO_LOCA returns "MISSING:57"; an unknown key returns "MISSING:DF_X"; an empty key
		/// returns "MISSING:" at once.
		/// </summary>
		public string GetText(string key, bool forceMasterLanguage = false)
		{
			var val = string.Format("MISSING:{0}", key);
			if (string.IsNullOrEmpty(key))
			{
				return val;
			}

			if (forceMasterLanguage)
			{
				val = GetTextForMasterLanguage(key);
			}
			else
			{
				val = GetTextForSelectedLanguage(key);
			}

			if (string.IsNullOrEmpty(val) || val == defaultText)
			{ 
				// Debug builds skip the English fallback so untranslated rows stay visible as
				// markers.
				if (!Debug.isDebugBuild)
				{
					val = GetTextForMasterLanguage(key);

					if (!string.IsNullOrEmpty(val))
					{
						return val;
					}
				}
				var id = GetTextLineId(key);
				val = string.Format("MISSING:{0}", (id == -1) ? key : id.ToString());
			}
			return val;
		}

		/// <summary>
		/// Logs an error and returns false while the selected table is empty, including before
		/// LoadLanguage.
		/// </summary>
		public bool HasText(string key)
		{
		  if (localizationTextHashTable == null || localizationTextHashTable.Count == 0)
		  {
			Debug.LogError("LocalizationManager::GetText localizationTextHashTable is not loaded, please call LoadLanguage(Lang lang, bool override) first");
			return false;
		  }
		  return localizationTextHashTable.ContainsKey(key);
		}

		/// <summary>
		/// Returns an empty string on a miss, which GetText treats as missing.
		/// </summary>
		private string GetTextForSelectedLanguage(string key)
		{
			var val = string.Empty;
			if (HasText(key))
			{
				var idText = (KeyValuePair<int, string>)localizationTextHashTable[key];
				val = idText.Value;
			}
			return val;
		}

		private string GetTextForMasterLanguage(string key)
		{
			var val = string.Empty;
			if (masterLangLocalizationTextHashTable == null || masterLangLocalizationTextHashTable.Count == 0)
			{
				Debug.LogError("LocalizationManager::GetText masterLangLocalizationTextHashTable is not loaded, please call LoadLanguage(Lang lang, bool override) first");
			}
			else if (masterLangLocalizationTextHashTable.ContainsKey(key))
			{
				var idText = (KeyValuePair<int, string>)masterLangLocalizationTextHashTable[key];
				val = idText.Value;
			}
			return val;
		}

		/// <summary>
		/// An override key takes precedence; otherwise the key is built from the image name, e.g.
		/// image FireballCardDetailedFrame gives DF_NAME_FIREBALL. Images no longer than the frame
		/// suffix yield an empty string without a lookup.
		/// </summary>
		public string GetCardNameText(CardConfig card, bool forceMasterLanguage = false) {
			if (!string.IsNullOrEmpty(card.OASISNameOverride)) {
				return GetText(card.OASISNameOverride, forceMasterLanguage);
			} else {
                if (card.Image.Length > "CardDetailedFrame".Length)
                    return GetText ("DF_NAME_"+ParseCardName(card), forceMasterLanguage);
                else
                    return string.Empty;
			}
		}
		public string GetCardDescriptionText(CardConfig card) {
			if (!string.IsNullOrEmpty(card.OASISDescOverride)) {
				return GetText (card.OASISDescOverride);
			} else {
                if (card.Image.Length > "CardDetailedFrame".Length)
                    return GetText("DF_DESC_" + ParseCardName(card));
                else
                    return string.Empty;
            }
		}

		/// <summary>
		/// Follows the same key choice as GetCardDescriptionText but checks only the selected
		/// table, so it does not see the English fallback.
		/// </summary>
		public bool HasCardDescriptionText(CardConfig card) {
            if (!string.IsNullOrEmpty(card.OASISDescOverride)) {
                return HasText(card.OASISDescOverride);
            } else {
                return card.Image.Length > "CardDetailedFrame".Length && HasText("DF_DESC_" + ParseCardName(card));
            }
        }

		/// <summary>
		/// Drops the last 17 characters, the length of the frame suffix, without checking that the
		/// suffix is present, then upper-cases the rest: FireballCardDetailedFrame (25 characters)
		/// becomes FIREBALL.
		/// </summary>
		private string ParseCardName(CardConfig card) {
            return card.Image.Trim().Remove(card.Image.Length - "CardDetailedFrame".Length).ToUpper();
        }

		/// <summary>
		/// Each display name is itself a localized key, so it appears in the currently loaded
		/// language; English and NONE share the default branch.
		/// </summary>
		public string GetLanguageNameText(Lang language) {
			switch(language) {
				case Lang.ChineseSimplified:
					return LocalizationManager.Instance.GetText("DF_LANG_SCN");
				case Lang.ChineseTraditional:
					return LocalizationManager.Instance.GetText("DF_LANG_TCN");
				case Lang.French:
					return LocalizationManager.Instance.GetText("DF_LANG_FRENCH");
				case Lang.German:
					return LocalizationManager.Instance.GetText("DF_LANG_GERMAN");
				case Lang.Italian:
					return LocalizationManager.Instance.GetText("DF_LANG_ITALIAN");
				case Lang.Japanese:
					return LocalizationManager.Instance.GetText("DF_LANG_JAPANESE");
				case Lang.Korean:
					return LocalizationManager.Instance.GetText("DF_LANG_KOREAN");
				case Lang.Russian:
					return LocalizationManager.Instance.GetText("DF_LANG_RUSSIAN");
				case Lang.Brazilian:
					return LocalizationManager.Instance.GetText("DF_LANG_BRAZILIAN");
				case Lang.Spanish:
					return LocalizationManager.Instance.GetText("DF_LANG_SP");
				default:
					return LocalizationManager.Instance.GetText("DF_LANG_ENGLISH");
			}
		}

	/// <summary>
	/// Maps to a language-region tag; Unknown and any unlisted language return ot-OT.
	/// </summary>
	public string GetLocalizationCode(SystemLanguage language)
	{
	  switch (language)
		{
			case SystemLanguage.Arabic:
			  return "ar-SA";
			case SystemLanguage.ChineseSimplified:
			  return "zh-Cn";
			case SystemLanguage.ChineseTraditional:
			  return "zh-TW";
			case SystemLanguage.Danish:
			  return "da-DK";
			case SystemLanguage.English:
			  return "en-US";
			case SystemLanguage.Finnish:
			  return "fi-FI";
			case SystemLanguage.French:
			  return "fr-FR";
			case SystemLanguage.German:
			  return "de-DE";
			case SystemLanguage.Hungarian:
			  return "hu-HU";
			case SystemLanguage.Italian:
			  return "it-IT";
			case SystemLanguage.Japanese:
			  return "ja-JP";
			case SystemLanguage.Korean:
			  return "ko-KR";
			case SystemLanguage.Norwegian:
			  return "no-NO";
			case SystemLanguage.Polish:
			  return "pl-PL";
			case SystemLanguage.Portuguese:
			  return "pt-PT";
			case SystemLanguage.Russian:
			  return "ru-RU";
			case SystemLanguage.Spanish:
			  return "es-ES";
			case SystemLanguage.Swedish:
			  return "sv-SE";
			case SystemLanguage.Turkish:
			  return "tr-TR";
			case SystemLanguage.Unknown:
			  return "ot-OT";
			case SystemLanguage.Czech:
			  return "cs-CZ";
			default:
			  return "ot-OT";
		}
	}
	/// <summary>
	/// Goes through SystemLanguage, so Brazilian becomes Portuguese and returns pt-PT, and NONE
	/// returns en-US.
	/// </summary>
	public string GetLocalizationCode(Lang language)
	{
	   return GetLocalizationCode(ConvertLangToSystemLanguage(language));
	}	
		/// <summary>
		/// Assigns the asset only when the bundle reports as loaded; otherwise the field stays null
		/// and callers log that the bundle text was not found.
		/// </summary>
		private void LoadGameLocalizationTextAsset()
		{
			if (OnDemandSingletonMonoBehaviour<AssetManagement>.Instance != null && OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.IsAssetBundleLoaded("localization/localization"))
			{
				AssetConfig assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig("localization");
				gameLocalizationTextAsset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<TextAsset>(assetConfig.Bundle, assetConfig.Name);
			}
		}

		private void LoadLoadingLocalizationTextAssets()
		{
			// Synchronous load from a Resources folder; the field stays null if no TextAsset
			// exists at that path.
			loadingLocalizationTextAsset = Resources.Load("Loading/Loading", typeof(TextAsset)) as TextAsset;
		}
	}
}
