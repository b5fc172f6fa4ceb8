/*
 * Creates a callout view under calloutAnchor and keeps it in step with the data source component
 * found on calloutDataContainer. The view is instantiated from a configured prefab only once the
 * source first has something to show, and is then reused. It is refreshed on each source update
 * event, at Start, and every frame while pullDataConstantly is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class CalloutSource : MonoBehaviour
	{
		public string calloutPrefabAsset = "Callout";
		public bool pullDataConstantly;

		public GameObject calloutDataContainer;
		public RectTransform calloutAnchor;

		private ICalloutDataSource source;
		private ICalloutView callout;

		private void Awake()
		{
			if (calloutDataContainer != null)
			{
				source = calloutDataContainer.GetComponent<ICalloutDataSource>();
				if (source == null)
				{
					Debug.LogError("Could not find ICalloutDataSource from " + calloutDataContainer);
				}
				else
				{
					// Setup is subscribed before update, so a single event can both create the
					// view and fill it in.
					source.OnCalloutDataUpdate += SetupCalloutIfNeeded;
					source.OnCalloutDataUpdate += UpdateCalloutIfNeeded;
				}
			}
			else
			{
				Debug.LogError("CalloutData source not assigned");
			}

			// Called here as well as on events, so a source that already has data gets its view at
			// once; Start then fills it.
			SetupCalloutIfNeeded();
		}

		private void OnDestroy()
		{
			if (source != null)
			{
				source.OnCalloutDataUpdate -= SetupCalloutIfNeeded;
				source.OnCalloutDataUpdate -= UpdateCalloutIfNeeded;
			}
		}

		private void Start()
		{
			UpdateCalloutIfNeeded();
		}

		private void Update()
		{
			if (pullDataConstantly)
			{
				SetupCalloutIfNeeded();
				UpdateCalloutIfNeeded();
			}
		}

		private void SetupCalloutIfNeeded()
		{
			if (callout == null && source != null)
			{
				//Setup the callout prefab if there is need to display something
				if (source.calloutNotification || source.calloutNumber > 0)
				{
					AssetConfig config = GameManagers.Instance.AssetConfigs.FindAssetConfig(calloutPrefabAsset);
					GameObject calloutPrefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(config.Bundle, config.Name, null);
					GameObject calloutInstance = GameObject.Instantiate(calloutPrefab, calloutAnchor, false) as GameObject;

					callout = calloutInstance.GetComponent<ICalloutView>();
				}
			}
		}

		private void UpdateCalloutIfNeeded()
		{
			if (source != null && callout != null)
			{
				callout.UpdateState(source);
			}
		}
	}
}
