/*
 * Reports sound bank status under the headings Required, Loading, Unloading and Fading, followed
 * by an expandable list of downloaded banks and their files. Every section is rebuilt from loader
 * and cache state on each GUI pass. The Refresh button only notifies the debug view manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrivoTro.DragonFire.Sounds;

namespace PrivoTro.DragonFire
{
	public class SoundBanksView : DebugView
	{
		public override string ViewName { get { return "Sound banks"; } }

		HashSet<string> expandedFiles = new HashSet<string>();
		bool downloadedBundlesExpanded;

		public override void OnScrollViewGUI()
		{
			GUILayout.BeginVertical();
			if (GUILayout.Button("Refresh")) {
				OnDemandSingletonMonoBehaviour<DebugViewManager>.Instance.Changed();
			}

			GUILayout.Label("Required");

			// Missing banks start as every required name; each loaded bank not flagged missing is
			// removed, and whatever remains, including required banks never loaded, is listed as
			// missing.
			var missingSourceCards = new HashSet<string>(AssetBundleLoader.requiredSoundBanks);

			foreach (var loaded in SoundBankCache.GetLoadedSoundBanks()) {
				GUILayout.Label("   " + loaded.name);

				// If not missing, remove from missing list
				if (!loaded.missing) {
					missingSourceCards.Remove(loaded.name);
				}
			}

			foreach(var missing in missingSourceCards) {
				GUILayout.Label("   Missing: " + missing);
			}

			GUILayout.Label("Loading");
			foreach (string loaded in SoundBankCache.loadingSoundBanks) {
				GUILayout.Label("   " + loaded);
			}

			GUILayout.Label("Unloading");

			foreach (string sbInfo in SoundBankCache.unloadingSoundBanks) {
				GUILayout.Label("   " + sbInfo);
			}

			GUILayout.Label("Fading");

			foreach (var fade in AssetBundleLoader.requiredSoundBanksFadeout) {
				GUILayout.Label("   " + fade);
			}

			//
			// Downloaded
			//
			downloadedBundlesExpanded = GUILayout.Toggle(downloadedBundlesExpanded, "Downloaded Sound Banks");
			if (downloadedBundlesExpanded) {
				foreach (var db in DownloadedSoundBanks.downloadedSoundBanks) {
					var info = db.Value;
					var downloaded = info.assetBundle;

					// The expanded state is kept per bundle name in expandedFiles so the toggle
					// keeps its value across GUI passes. Switching a toggle off removes the name
					// from the set.
					if (GUILayout.Toggle(expandedFiles.Contains(downloaded), "SoundBank: " + downloaded + " hash: " + info.hash)) {
						expandedFiles.Add(downloaded);

						foreach (var f in info.files) {
							GUILayout.Label("File: " + f);
						}
					} else {
						expandedFiles.Remove(downloaded);
					}
				}
			}

			GUILayout.EndVertical();
		}
	}
}
