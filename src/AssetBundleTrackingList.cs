using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire {
	/// <summary>
	/// The per-stage bundle download lists with sizes, read with JsonUtility, e.g.
	/// {"Assets": {"Label": "FirstDownload", "AssetBundles": [{"name": "ui/cards", "size": 10, "sizeHd": 5, "sizeSd": 2}]}}.
	/// A size is the part shared by both qualities; sizeHd and sizeSd are the parts of each variant.
	/// </summary>
	public static class AssetBundleTrackingList {
		[Serializable]
		public class BundleDescription {
			public string name;
			public float size;
			public float sizeHd;
			public float sizeSd;
		}

		[Serializable]
		public class LabeledBundles {
			public string Label;
			public List<BundleDescription> AssetBundles = new List<BundleDescription>();
		}

		[Serializable]
		public class BundleList {
			public LabeledBundles Assets;
		}
	}
}
