/*
 * Result popup shown after a battle. On activation it picks the victory or defeat text and jingle
 * from the stored battle results. A victory shows the rewards panel, and a defeat shows the back
 * button and, in single player, the retry options. While the popup exists it listens for messenger
 * events that push the tech-tree or card popup as children. It also leads on to the loot scene, a
 * battle reload or the map.
 */
using UnityEngine;
using TMPro;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class PostBattlePopup : Popup
    {
        public TextMeshProUGUI victoryDefeatText;
        public RectTransform rewards;
        public RectTransform retryOptions;
        public RectTransform backBtn;

        public override void OnActivate(object param)
        {
            base.OnActivate(param);

            bool victory = ClientMetaGame.MetaPlayer.activeBattleData.results.victory;
            if (LevelLoader.gameSettings.Mode == GameMode.SinglePlayer)
            {
                // Retry options change only in single player; in other modes they keep their
                // prefab state.
                retryOptions.gameObject.SetActive(!victory);
            }
            victoryDefeatText.text = !victory ? LocalizationManager.Instance.GetText("DF_DEFEAT", false) : LocalizationManager.Instance.GetText("DF_VICTORY", false);

            DragonFireSound.PostEvent((!victory) ? "Play_PB_DEFEAT_JINGLE" : "Play_PB_VICTORY_JINGLE");
            if (victory)
            {
                // The reward notification sound is posted on the rewards object, and only on
                // victory.
                DragonFireSound.PostEvent("Play_PB_REWARD_NOTIFICATION", rewards.gameObject, null, null);
            }

            // Rewards and back button are exclusive: victory shows rewards, defeat shows the back
            // button.
            rewards.gameObject.SetActive(victory);
            backBtn.gameObject.SetActive(!victory);
        }

        public void ProceedToRewards()
        {
            LevelLoader.LoadScene("LootScene", true, true, null);
        }

        public override void Awake()
        {
            base.Awake();
            // Listeners registered here are removed in OnDestroy, so they live exactly as long as
            // the popup.
            Messenger<Card>.AddListener("TechTree", ShowTechtree);
            Messenger<CardUI>.AddListener("PostBattleLeveledUpCardAction", PostBattleLeveledUpCardAction);
        }

        public override void OnDestroy()
        {
            Messenger<Card>.RemoveListener("TechTree", ShowTechtree);
            Messenger<CardUI>.RemoveListener("PostBattleLeveledUpCardAction", PostBattleLeveledUpCardAction);
            base.OnDestroy();
        }

        public void ShowTechtree(Card c)
        {
            // Cards with no tech-tree configuration are ignored.
            if (c.config.TechTreeConfig == null)
            {
                return;
            }
            PushChild("TechTreeScene", c, false);
        }

        public void PostBattleLeveledUpCardAction(CardUI cardUI)
        {
            var data = new CardPopup.InitializationData { cardUI = cardUI, showAnim = false };
            PushChild("CardPopupScene", data, false);
        }

        public void Retry()
        {
            // Passes zero time, unlike the pause-menu retry, which passes the battle's game time.
            OnDemandSingletonMonoBehaviour<GameManagers>.Instance.sessionData.RetrySingleLevel(0f);
            LevelLoader.LoadBattleLevel(LevelLoader.LevelName, null);
        }

        public void GoBack()
        {
            LevelLoader.LoadScene("MapScene", true, false, null);
        }

        public override void OnBackKeyPressed()
        {
            // The back key works only while the back button is visible, which means only after a
            // defeat.
            if (backBtn.gameObject.GetActive())
            {
                GoBack();
            }
        }

        public override void OnFocus(bool focus)
        {
            base.OnFocus(focus);
            if (focus)
            {
                // Sets the music state to "None" each time the popup regains focus.
                OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("None");
            }
        }
    }
}
