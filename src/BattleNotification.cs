/*
 * Shows a sliding battle banner with a title and description for messages broadcast as
 * BattleNotification. Start records the resting position and the displayTrans offset, then
 * subscribes. ShowNotification looks up the config for the message, fills the texts and restarts
 * the slide, which Update drives along transitionAnim. A particle effect is spawned at the time of
 * the curve's second key and placed at the banner's bottom centre.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class BattleNotification : MonoBehaviour
	{
        public enum NotifMessage
        {
            /// <summary>
            /// None is -1, so the real messages start at 0.
            /// </summary>
            None = -1,
            Fight,
            EnergyBoost,
            SuddenDeath,
            Victory,
            Defeat,
            Draw
        }

        [Serializable]
        public struct NotifConfig
	    {
	        public NotifMessage type;
            public string locKeyTitle;
            public Color titleColor;
            public string locKeyDesc;
            public Color descColor;
	    }

        public DragonFireText titleText;
        public DragonFireText descText;

        public AnimationCurve transitionAnim;

        public List<NotifConfig> messagesConfigs;

	    public Transform displayTrans;

	    /// <summary>
	    /// Zero means no animation is running; otherwise it holds the time of the curve's last key.
	    /// </summary>
	    private float animDuration;
		private float animTime;
	    private Vector3 moveBy = Vector3.zero;

	    private Vector3 startPos;
        private IEnumerator notificationEffect;

		private void OnAwake()
	    {
            gameObject.SetActive(true);
	    }
		
		private void Start()
		{
			startPos = gameObject.transform.localPosition;
			// The displayTrans local position is the slide offset per unit of curve value.
			moveBy = displayTrans.localPosition;

	        // Subscribes only when the managers are loaded, and OnDestroy unsubscribes under the
	        // same condition.
	        if (GameManagers.Loaded)
            {
                Messenger<NotifMessage>.AddListener("BattleNotification", ShowNotification);
            }
        }

		private void OnDestroy()
		{
	        if (GameManagers.Loaded)
            {
                Messenger<NotifMessage>.RemoveListener("BattleNotification", ShowNotification);
            }
        }

		private void Update()
		{
			if (animDuration == 0f)
				return;

			if (animTime < animDuration)
			{
				animTime += Time.deltaTime;

				if (animTime > 0f)
				{
                   // The curve is evaluated at elapsed seconds, and y = startPos.y -
                   // moveBy.y*(anim-1), while x and z are set to 0. Example: startPos.y 200,
                   // moveBy.y 300 and anim 0.5 give 350, and anim 1 gives 200.
                   var anim = transitionAnim.Evaluate(animTime);

                    gameObject.transform.localPosition = new Vector3(0, startPos.y - moveBy.y * (anim - 1));
                }

			}
			else if (animTime >= animDuration && gameObject.activeInHierarchy)
			{
                // Snaps back to the resting position and stops the animation.
                gameObject.transform.localPosition = startPos;

				animDuration = 0f;
			}
		}

		private void ShowNotification(NotifMessage message)
        {
            // The nullable result is null when no config matches; with duplicate types the first
            // one in the list wins.
            NotifConfig? config = GetNotificationConfig(message);

            if (config != null)
			{
				animDuration = transitionAnim.keys[transitionAnim.length - 1].time;
				animTime = 0f;

                NotifConfig notifConfig = (NotifConfig)config;

                // A text is shown only when it has a key; the activeInHierarchy check also skips
                // updating it if the banner object itself is inactive.
                titleText.gameObject.SetActive(!string.IsNullOrEmpty(notifConfig.locKeyTitle));

                if (titleText.gameObject.activeInHierarchy)
                {
                    titleText.Text = LocalizationManager.Instance.GetText(notifConfig.locKeyTitle);
                    titleText.Color = notifConfig.titleColor;
                }

                descText.gameObject.SetActive(!string.IsNullOrEmpty(notifConfig.locKeyDesc));

                if (descText.gameObject.activeInHierarchy)
                {
                    descText.Text = LocalizationManager.Instance.GetText(notifConfig.locKeyDesc);
                    descText.Color = notifConfig.descColor;
                }

                // Stops a pending effect so a quick second notification does not spawn an extra
                // one.
                if (notificationEffect != null)
                {
                    StopCoroutine(notificationEffect);
                }

                // The effect needs at least two keys and an active object, since StartCoroutine
                // fails on an inactive one.
                if (transitionAnim != null && transitionAnim.length >= 2 && gameObject.activeInHierarchy)
                {
                    notificationEffect = ShowNotificationFX(transitionAnim.keys[1].time);
                    StartCoroutine(notificationEffect);
                }
			}
		}

        private NotifConfig? GetNotificationConfig(NotifMessage type)
        {
            foreach (var config in messagesConfigs)
            {
                if (config.type == type)
                {
                    return config;
                }
            }

            return null;
        }

        private IEnumerator ShowNotificationFX(float delay)
        {
            yield return new WaitForSeconds(delay);

            GameObject effect = MenuManager.instance.ShowParticleEffect("PVPBattle_Notification_FX", transform);

            if (CheatSceneHandler.IsVFXDisabled() && effect == null)
                yield break;

            RectTransform rect = GetComponent<RectTransform>();
            Vector3 pos = effect.transform.position;
            pos.x = rect.TransformPoint(Vector3.zero).x;
            // TransformPoint(-pivot*size) is the rect's bottom-left corner; for pivot (0.5,0.5)
            // and size (400,100) that is local (-200,-50).
            pos.y = rect.TransformPoint(-Vector2.Scale(rect.pivot, rect.sizeDelta)).y;

            effect.transform.position = pos;
        }

    }
}
