/*
 * Keeps a pending card-pack opening in PlayerPrefs so it can be shown again later.
 * StartCardPackOpening stores a flag and the pack contents, FinishCardPackOpening clears the flag,
 * and ShowMissedCardPack reopens the popup while the flag is still set.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public static class CardPackRecovery
	{
		static readonly string CardPackRecoverKey = "CARD_PACK_RECOVER_PENDING";
		static readonly string CardPackRecoverDataKey = "CARD_PACK_RECOVER_DATA";

		public static void Reset()
		{
			PlayerPrefs.SetInt( CardPackRecoverKey, 0 );
			PlayerPrefs.SetString( CardPackRecoverDataKey, "{}" );
			PlayerPrefs.Save();
		}
		
		public static void StartCardPackOpening( ItemList content )
		{
			PlayerPrefs.SetInt(CardPackRecoverKey, 1);
			PlayerPrefs.SetString(CardPackRecoverDataKey, content.ToJSON());
			PlayerPrefs.Save();
		}

		public static void FinishCardPackOpening()
		{
			// Only the flag is cleared; the stored contents stay until Reset runs or the next
			// start overwrites them.
			PlayerPrefs.SetInt( CardPackRecoverKey, 0 );
			PlayerPrefs.Save();
		}

		public static bool HasMissingCardPackOpening()
		{
			return PlayerPrefs.GetInt(CardPackRecoverKey, 0) != 0;
		}

		public static void ShowMissedCardPack( GameObject sceneRoot )
		{
			if ( HasMissingCardPackOpening() )
			{
				ItemList content = new ItemList(PlayerPrefs.GetString(CardPackRecoverDataKey, "{}"));
				CardPackPopup.InitData data = new CardPackPopup.InitData();
				data.initialPosition = (sceneRoot.transform as RectTransform).InScreenSpacePosition();
				data.product = content;
				data.source = "recover";
				// The flag is not cleared here, so each call pushes the popup again until
				// FinishCardPackOpening runs.
				MenuManager.instance.GetTopmostState().PushChild("CardPackPopupScene", data, false);
			}	
		}
	}
}
