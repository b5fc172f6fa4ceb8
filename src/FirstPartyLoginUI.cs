using System;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public partial class FirstPartyLoginUI : MonoBehaviour
    {
        [Serializable]
        public class TextContainer
        {
            public DragonFireText text;
            public string keyForGCLogin;
            public string keyForGCError;
        }

        public RectTransform firstPartyGameNotificationUI; // set from inspector
        public Image imageGameCenter;       // set from inspector
        public Image imageGooglePlay;       // set from inspector
        public RectTransform[] iOS10Content;    // set from inspector
        public RectTransform[] iOS9Content;     // set from inspector
        public TextContainer[] texts;       // set from inspector

        public void Init()
        {
            firstPartyGameNotificationUI.gameObject.SetActive(false);
            if (AutoBuilderVersion.UseFirstPartyGameLogin)
            {

                bool gameCenter = false;
                bool googlePlay = false;
#if ((UNITY_IOS || UNITY_TVOS) && !UNITY_EDITOR)
                gameCenter = true;
#elif (UNITY_ANDROID && !UNITY_EDITOR)
                googlePlay = true;
#endif

                imageGameCenter.gameObject.SetActive(gameCenter);
                imageGooglePlay.gameObject.SetActive(googlePlay);
            }

            bool bIOS10 = IsIOS10();
            foreach (var obj in iOS10Content)
            {
                obj.gameObject.SetActive(bIOS10);
            }
            foreach (var obj in iOS9Content)
            {
                obj.gameObject.SetActive(!bIOS10);
            }

            SetTexts(false);
        }

        public void Show(bool visible, bool gcError = false)
        {
            firstPartyGameNotificationUI.gameObject.SetActive(visible);
            SetTexts(gcError);
        }

        private void SetTexts(bool error)
        {
            foreach (var t in texts)
            {
                t.text.Text = LocalizationManager.Instance.GetText(error ? t.keyForGCError : t.keyForGCLogin);
            }
        }

        private bool IsIOS10()
        {
            return true;
        }

        public void OpenFirstPartyGameUI()
        {
#if UNITY_IOS || UNITY_TVOS
            ShowGCViewController(IsIOS10() ? 1 : 0);
#endif
        }
    }
}
