using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterMapPopups()
		{
			EngineHost.RegisterScene("RatingPopup", BuildRatingPopup);
			EngineHost.RegisterScene("InGameNewsPopup", BuildInGameNewsPopup);
			EngineHost.RegisterAsset("UI/InGameNewsPanel", BuildInGameNewsPanel);
			EngineHost.RegisterAsset("UI/InGameNewsTitle", () => new GameObject("NewsTitle", typeof(RectTransform), typeof(Text)));
			EngineHost.RegisterAsset("UI/InGameNewsMessage", () => new GameObject("NewsMessage", typeof(RectTransform), typeof(DragonFireText)));
			EngineHost.RegisterAsset("UI/InGameNewsImage", () => new GameObject("NewsImage", typeof(RectTransform), typeof(Image)));
			EngineHost.RegisterAsset("UI/InGameNewsButton", BuildInGameNewsButton);
		}

		/// <summary>
		/// The rating prompt: a question with its three answers (no thanks, ask me later, rate),
		/// laid out as the confirmation popup.
		/// </summary>
		private static void BuildRatingPopup()
		{
			UserConfirmationPopup popup = Popup<UserConfirmationPopup>("RatingPopup");
			popup.gameObject.AddComponent<SoundPlayer>();
			popup.HorizontalLayoutPopup = ConfirmationLayout(popup, "HorizontalLayout");
			popup.VerticalLayoutPopup = ConfirmationLayout(popup, "VerticalLayout");
		}

		/// <summary>
		/// The news over the map: the news list and the button that closes it.
		/// </summary>
		private static void BuildInGameNewsPopup()
		{
			InGameNewsPopup popup = Popup<InGameNewsPopup>("InGameNewsPopup");
			popup.inGameNews = InGameNewsList(popup.gameObject);
			Button(popup.gameObject, "NewsCloseButton", popup.OnCloseButtonClick);
		}

		/// <summary>
		/// A list of news: a panel for each (its picture, message and link button, from their
		/// prefabs), and the "don't show again" toggle, whose choice the news manager keeps.
		/// </summary>
		private static InGameNews InGameNewsList(GameObject parent)
		{
			InGameNews news = Child<InGameNews>(parent, "InGameNews");
			news.newItemsContentGameObject = Child<VerticalLayoutGroup>(news.gameObject, "NewsItems").transform;
			news.newsItemPanelPrefab = Resources.Load<GameObject>("UI/InGameNewsPanel");
			news.titlePrefab = Resources.Load<GameObject>("UI/InGameNewsTitle");
			news.messagePrefab = Resources.Load<GameObject>("UI/InGameNewsMessage");
			news.newsImagePrefab = Resources.Load<GameObject>("UI/InGameNewsImage");
			news.newsButtonPrefab = Resources.Load<GameObject>("UI/InGameNewsButton");
			news.dontShow = Child<Toggle>(news.gameObject, "DontShowToggle");
			news.dontShow.onValueChanged.AddListener(on => OnDemandSingletonMonoBehaviour<InGameNewsManager>.Instance.DontShowAgain(news.newsConfiguration, on));
			return news;
		}

		private static GameObject BuildInGameNewsPanel()
		{
			GameObject go = new GameObject("NewsPanel", typeof(RectTransform));
			go.AddComponent<InGameNewsPanel>().container = Child<VerticalLayoutGroup>(go, "Container").transform;
			return go;
		}

		private static GameObject BuildInGameNewsButton()
		{
			GameObject go = new GameObject("NewsButtonRow", typeof(RectTransform));
			Child<DragonFireButton>(go, "NewsButton").referenceTemplate = Resources.Load<GameObject>("UI/ButtonTemplate").GetComponent<DragonFireButtonTemplate>();
			return go;
		}
	}
}
