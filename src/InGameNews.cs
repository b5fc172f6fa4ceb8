/*
 * Builds a vertical list of news panels from a news configuration and handles clicks on their link
 * buttons. Init() with no argument takes its items from the InGameNewsManager singleton, and
 * Init(data) takes them from a supplied configuration. Either way, the current panels are removed
 * before one panel per item is added. Each panel is filled with an optional image, an optional
 * message and an optional button, in that order. A button click logs an impression and a "Click"
 * action for that item, then opens an absolute URL or loads one of three named scenes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class InGameNews : MonoBehaviour
    {
        public GameObject newsItemPanelPrefab;
        public GameObject titlePrefab;
        public GameObject messagePrefab;
        public GameObject newsImagePrefab;
        public GameObject newsButtonPrefab;
        public Toggle dontShow;
        /// <summary>
        /// Parent transform that receives every news panel; RemoveNewsItems searches its children
        /// for panels to remove.
        /// </summary>
        public Transform newItemsContentGameObject;

        /// <summary>
        /// Set by Init(data); the click handler reads placement and enterTime from it when logging
        /// events.
        /// </summary>
        public InGameNewsConfiguration newsConfiguration;

        /// <summary>
        /// Builds a fresh configuration from the manager's item list, so newsPlacement is null and
        /// enterTime is 0 on this path.
        /// </summary>
        public void Init()
        {
            var data = new InGameNewsConfiguration();
            data.newsItems = OnDemandSingletonMonoBehaviour<InGameNewsManager>.Instance.newsItems;
            Init(data);
        }

        /// <summary>
        /// A null configuration or a null item list leaves both the existing panels and the stored
        /// configuration untouched.
        /// </summary>
        public void Init(InGameNewsConfiguration initData)
        {
            if (initData != null && initData.newsItems != null)
            {
                // Stored before the panels are built so that button clicks always read the
                // configuration that produced them.
                newsConfiguration = initData;
                // remove old ones first
                RemoveNewsItems();

                // add new items
                foreach (var newsItem in initData.newsItems)
                {
                    AddNewsItem(newsItem);
                }
            }
        }

        /// <summary>
        /// Only panels carrying an InGameNewsPanel component are removed, so other children of the
        /// content object stay. GetComponentsInChildren without arguments skips inactive objects.
        /// </summary>
        void RemoveNewsItems()
        {
            var newsItemPanelPrefabs = newItemsContentGameObject.GetComponentsInChildren<InGameNewsPanel>();
            foreach (var newsItemPanel in newsItemPanelPrefabs)
            {
                if(newsItemPanel != null)
                    newsItemPanel.gameObject.DestroyDelayed();
            }
        }

        /// <summary>
        /// The panel's InGameNewsPanel.container, not the list root, is the parent for the image,
        /// message and button. The sibling order of these three calls therefore sets their visual
        /// order inside the panel.
        /// </summary>
        public void AddNewsItem(InGameNewsItem newsItem)
        {
            var panel = Object.Instantiate(newsItemPanelPrefab);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new UI parent.
            panel.transform.SetParent(newItemsContentGameObject, false);

            var inGameNewsPanel = panel.GetComponent<InGameNewsPanel>();
            Transform container = inGameNewsPanel.container;

            AddNewsImage(newsItem.mediaImage, container);
            AddMessage(newsItem.message, container);
            AddNewsButton(newsItem, container);
        }

        void AddTitle(string title)
        {
            if (!string.IsNullOrEmpty(title))
            {
                var prefabInstance = Object.Instantiate(titlePrefab);
                prefabInstance.GetComponent<Text>().text = title;
                prefabInstance.transform.SetParent(newItemsContentGameObject, false);
            }
        }

        void AddMessage(string message, Transform parent)
        {
            if (!string.IsNullOrEmpty(message))
            {
                var prefabInstance = Object.Instantiate(messagePrefab);
                prefabInstance.GetComponent<DragonFireText>().Text = message;
                prefabInstance.transform.SetParent(parent, false);
            }
        }

        /// <summary>
        /// Wraps the whole texture in a sprite pivoted at its centre; a null texture adds nothing.
        /// </summary>
        void AddNewsImage (Texture2D newsImage, Transform parent)
        {
            if (newsImage != null)
            {
                var prefabInstance = Object.Instantiate(newsImagePrefab);
                var imageComponent = prefabInstance.GetComponent<Image>();
                imageComponent.sprite = Sprite.Create(newsImage, new Rect(0f, 0f, newsImage.width, newsImage.height), new Vector2(0.5f, 0.5f));
                prefabInstance.transform.SetParent(parent, false);
            }
        }

        /// <summary>
        /// A button is created only when the item has a deep link with a non-empty button name.
        /// </summary>
        void AddNewsButton(InGameNewsItem newsItem, Transform parent)
        {
            if (newsItem != null && newsItem.deepLink != null && !string.IsNullOrEmpty(newsItem.deepLink.ButtonName))
            {
                var prefabInstance = Object.Instantiate(newsButtonPrefab);
                var newsButton = prefabInstance.GetComponentInChildren<DragonFireButton>();
                newsButton.text = newsItem.deepLink.ButtonName;
                // The lambda captures this item, so each button reports and opens its own link.
                newsButton.onClick.AddListener(() => OnNewsButtonClick(newsItem));
                prefabInstance.transform.SetParent(parent, false);
            }
        }

        /// <summary>
        /// Called from a news button. Only the impression log depends on the stored configuration;
        /// the action log and the link handling do not.
        /// </summary>
        private void OnNewsButtonClick(InGameNewsItem newsItem)
        {
            DragonFireSound.PlaySoundEvent(this, "Play_POPUP_BUTTON");

            if (newsConfiguration != null && newsConfiguration.newsItems != null)
            {
                // Seconds since the configuration's enterTime, truncated by the int cast: an
                // enterTime of 12.5 and a fixedTime of 20.9 give 8.4, which is logged as 8.
                float currentDuration = Time.fixedTime - newsConfiguration.enterTime;
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogNewsImpressionEvent(newsItem.newsId, newsConfiguration.newsPlacement, (int)currentDuration);
            }
            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogNewsActionEvent(newsItem.newsId, newsConfiguration.newsPlacement, "Click");

            System.Uri uriResult;
            // Absolute URIs open externally; any other text is compared against three fixed scene
            // names.
            if (System.Uri.TryCreate(newsItem.deepLink.Link, System.UriKind.Absolute, out uriResult))
            {
                if (isThisSurvayLink(newsItem.deepLink.Link))
                {
                    // Appends the player id as a uid query and lowercases the whole resulting URL,
                    // id included.
                    var uri = newsItem.deepLink.Link + "?uid=" + OnlineConfiguration.playerId.ToString();
                    uri = uri.ToLower();
                    Application.OpenURL(uri);
                }
                else
                {
                    Application.OpenURL(newsItem.deepLink.Link);
                }
            }
            else if (newsItem.deepLink.Link.Equals("DailyShopScene") || newsItem.deepLink.Link.Equals("DeckBuilder") || newsItem.deepLink.Link.Equals("BoardGameStoreScene"))
            {
                // Loads the scene whose name equals the link text; links matching none of the
                // three names do nothing.
                LevelLoader.LoadScene(newsItem.deepLink.Link);
            }
        }

        /// <summary>
        /// True when the URL contains a fixed survey host substring. Only those links get the uid
        /// query.
        /// </summary>
        private bool isThisSurvayLink(string url)
        {
            if (url.Contains("examplesurveys.typeform"))
            {
                return true;
            }
            return false;
        }

    }
}
