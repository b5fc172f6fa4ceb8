/*
 * Start-up step that, when bundles come from a server, downloads a per-platform maintenance JSON
 * file and decides whether the game is under maintenance. An error, a "404 Not Found" body or a
 * body not enclosed in braces means no maintenance, and the step completes. A braced body is
 * parsed into a localized title, text and button label, and the step goes to Error. That shows a
 * maintenance popup whose button fetches the file again.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	public class StartUpMaintenance : StartUpHelper 
	{
		/// <summary>
		/// File name stem; getAddress adds the platform folder and ".json".
		/// </summary>
		private const string MessageFile = "maintenance";

		public double minWaitRefreshTime = 5f;
		public float buttonTextMarginSide = 4f;

		/// <summary>
		/// Time of the last fetch, which starts at DateTime(0), so the first check is never held
		/// back.
		/// </summary>
		private DateTime timeStampLast = new DateTime(0);

		private string titleStr = string.Empty;
		private string messageStr = string.Empty;
		private string buttonStr = string.Empty;

		public override string GetStepName ()
		{
			return "StartUpMaintenance";
		}

		public override void StartState()
		{
			base.StartState();
			DoMaintenanceCheck();
		}
		
		public void DoMaintenanceCheck()
		{
			// Without a server there is no file to fetch, so the step completes at once.
			if(AssetBundleManager.useServer)
			{
				if(!AutoBuilderVersion.IsDistributionBuild)
				{
					AssetUtils.FetchServerURL();
				}
				StartCoroutine(LoadMaintenanceMessage());
			}
			else
			{
				OnCompleted();
			}
		}
		
		IEnumerator LoadMaintenanceMessage()
		{
			// In non-distribution builds this waits one frame at a time until FetchServerURL has
			// filled in the server URL.
			if(!AutoBuilderVersion.IsDistributionBuild)
			{
				//Fetch server url
				while(string.IsNullOrEmpty(AssetUtils.ServerAssetURL))
				{
					yield return null;
				}
			}

			//Wait if checked too soon
			if(timeStampLast > System.DateTime.Now.AddSeconds(minWaitRefreshTime))
				yield break;
			
			timeStampLast = System.DateTime.Now;
			
			// Maintenance is assumed until the response shows otherwise.
			bool maintenance = true;
			
			string url = getAddress();

			WWW www = new WWW(url);
			yield return www;
			
			// A failed request or a not-found page both count as "no maintenance".
			if(!string.IsNullOrEmpty(www.error) || www.text.Contains("404 Not Found"))
			{
				maintenance = false;
			}
			if(maintenance && www.text.StartsWith("{") && www.text.EndsWith("}"))
			{
				ParseMessage(www.text);
				OnError();
			}
			else
			{
				OnCompleted();
				// After a retry finds no maintenance, the maintenance popup may still be on top,
				// so it is popped when its scene is "ErrorScenePopup".
				MenuState topState = MenuManager.instance.GetTopmostState();
				if(topState != null)
				{
					if(topState.gameObject.scene.name == "ErrorScenePopup")
 					{
						topState.Pop();
					}
				}
			}
		}

		/// <summary>
		/// Builds "&lt;root&gt;/maintenance_&lt;platform&gt;.json", where the root is the server
		/// root when useServer is set and the relative path otherwise; for root "R" and platform
		/// folder "P" the result is "R/maintenance_P.json".
		/// </summary>
		string getAddress()
		{
			string levelFile = AssetUtils.GetRelativePath();
			if (AssetBundleManager.useServer)
			{
				levelFile = AssetUtils.GetServerPathRoot();
			}
			levelFile += "/"+MessageFile+"_"+AssetUtils.GetActivePlatformFolderForAssetBundles()+".json";
			if(!AutoBuilderVersion.IsDistributionBuild)
			{
				// Non-distribution builds swap the TOKEN and TIMESTAMP placeholders in the address
				// for current values.
				levelFile = levelFile.Replace("TOKEN",AssetUtils.GetToken()).Replace("TIMESTAMP",AssetUtils.GetTimeStamp());
			}
			return levelFile;
		}

		/// <summary>
		/// Expects top-level "Title", "Text" and "Button" objects keyed by language name; a missing
		/// object leaves the earlier string in place, and a missing language gives an empty string.
		/// </summary>
		void ParseMessage(string json)
		{
			fsData root = fsJsonParser.Parse(json);
			System.Collections.Generic.Dictionary<string, fsData> dictionary = root.AsDictionary;
			System.Collections.Generic.Dictionary<string, fsData> titlDic = JSONUtils.ParseObject("Title",dictionary);
			System.Collections.Generic.Dictionary<string, fsData> messageDic = JSONUtils.ParseObject("Text",dictionary);
			System.Collections.Generic.Dictionary<string, fsData> buttonDic = JSONUtils.ParseObject("Button",dictionary);
			string lang =  LocalizationManager.Instance.SelectedLanaguage.ToString();
			if(titlDic != null)
			{
				titleStr = JSONUtils.ParseString(lang,titlDic,string.Empty);
			}
			if(messageDic != null)
			{
				messageStr = JSONUtils.ParseString(lang,messageDic,string.Empty);
			}
			if(buttonDic != null)
			{
				buttonStr = JSONUtils.ParseString(lang,buttonDic,string.Empty);
			}
		}
		
		protected override void ShowErrorPopup()
		{
			ErrorScenePopup.ErrorConfig errorInfo = new ErrorScenePopup.ErrorConfig();
			errorInfo.type = ErrorScenePopup.ErrorPopupType.MaintenanceBreak;
			errorInfo.title = titleStr;
			errorInfo.description = messageStr;
			errorInfo.OKButtonName = buttonStr;
			errorInfo.OKButtonClickAction = CheckMessage;
			errorInfo.closeButton = false;
			UIUtils.ShowErrorPopup (errorInfo);
		}
		
		/// <summary>
		/// OnContinue sets Running and re-arms the popup, so if maintenance is still on, the next
		/// Error shows the popup again.
		/// </summary>
		void CheckMessage(ErrorScenePopup popup)
		{
			OnContinue();
			StartCoroutine(LoadMaintenanceMessage());
		}
	}
}
