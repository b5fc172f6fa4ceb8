using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {
	/// <summary>
	/// What AssetBundleManager knows of one bundle of the manifest: the loaded bundle (null until
	/// loaded), its dependencies under their chosen variant names, and when it was last used.
	/// </summary>
	public class AssetBundleData {
		public AssetBundle bundle;
		public List<string> dependencies = new List<string>();
		public string remapVariantName;
		public float accessTimeStamp;
		public bool isManifest;
	}
}
