/*
 * Displays one in-game chat message as a tooltip view, showing an avatar, the sender's actor id
 * and the message text taken from an IngameMessageData wrapper. When shown, it posts a
 * notification sound, and if the message has an audio key it also starts the audio and reveals a
 * small player. Update then refreshes that player's countdown text and progress slider each frame.
 * SetMessageData must run before OnDisplay, Dismiss or ReplaySound, since these read the stored
 * data without a null check. The shown flag is set in OnDisplay and cleared in OnPreHide, and it
 * gates the audio refresh.
 */
using System;
using System.Collections;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// A view for an in-game message. Responsible for displaying a message made by
    /// ingame characters. Can play back audio.
    /// </summary>
    public class IngameMessageView : TooltipManager.TooltipDataView
    {
        public Image icon; //  avatar image
        public DragonFireText title;    //  sender of the message
        public DragonFireText textBody;         //  actual content of the message

        /// <summary>
        /// Set only by SetMessageData and null until then; Update is the only member that tests it
        /// for null.
        /// </summary>
        private IngameMessageData data;
        public Image upcomingIndicator;

        //  audio
        public GameObject audioPlayer;
        public DragonFireText audioPlayerDurationText;
        public Slider audioPlayerProgressSlider;
        /// <summary>
        /// Unscaled time at which the message audio was last started by this view; the default zero
        /// means it never started here, and Update then counts elapsed time as zero.
        /// </summary>
        private float audioStartTime;

        /// <summary>
        /// True between OnDisplay and OnPreHide, so the audio UI stops updating as soon as hiding
        /// begins.
        /// </summary>
        public bool shown { get; private set; }

        #region Main

        /// <summary>
        /// Starts with the audio player and the upcoming indicator hidden, so OnDisplay alone
        /// decides whether they appear.
        /// </summary>
        private void Awake()
        {
            if (audioPlayer != null)
            {
                audioPlayer.gameObject.SetActive(false);
            }

            if (upcomingIndicator != null)
            {
                upcomingIndicator.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Data of any other type is silently ignored, matching what ValidFor reports.
        /// </summary>
        public override void SetMessageData(TooltipManager.TooltipData data)
        {
            //  Only use data if it's of correct type
            if (data is IngameMessageData)
            {
                SetMessageData(data as IngameMessageData);
            }
        }

        /// <summary>
        /// Expects data and data.ingameMessage to be non-null; the sender is shown as the raw
        /// actorId, and the icon keeps its current sprite when no avatar exists for that id.
        /// </summary>
        public void SetMessageData(IngameMessageData data)
        {
            this.data = data;
            textBody.Text = data.ingameMessage.message;

            //  get avatar image, if any
            Sprite avatar = PhoneUIMessageAvatars.Instance[data.ingameMessage.actorId];
            if (avatar != null)
            {
                // GetComponentInChildren also checks icon's own GameObject first, so the Image
                // found may be icon itself.
                icon.GetComponentInChildren<Image>().sprite = avatar;
            }
            title.Text = data.ingameMessage.actorId;
        }


        /// <summary>
        /// Confirms that this view is meant for the type of tooltip passed
        /// down the line.
        /// </summary>
        /// <param name="type">Data.</param>
        public override bool ValidFor(TooltipManager.TooltipData data)
        {
            return data is IngameMessageData;
        }

        #endregion

        #region DisplayState

        public override void OnDisplay()
        {
            // Forced messages, which IngameMessages shows modally, get a different cue from
            // ordinary ones.
            DragonFireSound.PostEvent(data.ingameMessage.forcedMessage ? "Play_Message_appear" : "Play_IphoneSMS");

            if (!string.IsNullOrEmpty(data.ingameMessage.messageAudioKey))
            {
                // An already dismissed message is not replayed, but its player is still shown;
                // Update then shows 0:00 and a full slider once the audio is not playing.
                if (!data.ingameMessage.dismissed)
                {
                    data.ingameMessage.PlaySound();
                    audioStartTime = Time.unscaledTime;
                }

                if (audioPlayer != null)
                {
                    audioPlayer.SetActive(true);
                }
            }
            else if (audioPlayer != null)
            {
                audioPlayer.SetActive(false);
            }

            // The indicator tells the player another message follows; OnHide turns it off again.
            if (data.ingameMessage.playNext && upcomingIndicator != null)
            {
                upcomingIndicator.gameObject.SetActive(true);
            }

            shown = true;
        }

        public override void OnPreHide()
        {
            base.OnPreHide();
            shown = false;
        }

        public override void OnHide()
        {
            if (upcomingIndicator != null)
            {
                upcomingIndicator.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Marking the message dismissed ends the waits in IngameMessages.WaitForReadyToProceed,
        /// and the same data object is broadcast so the manager can find this view's display by it.
        /// </summary>
        public void Dismiss()
        {
            data.ingameMessage.Dismiss();
            Messenger<TooltipManager.TooltipData>.Broadcast("HideTooltip", data);
        }

        #endregion

        #region Audio

        public void ReplaySound()
        {
            StartCoroutine(ReplaySoundCoroutine());
        }

        /// <summary>
        /// Waits one frame between stopping and restarting the audio, then resets audioStartTime so
        /// the countdown begins again from the full duration.
        /// </summary>
        private IEnumerator ReplaySoundCoroutine()
        {
            data.ingameMessage.StopSound();
            yield return null;
            data.ingameMessage.PlaySound();
            audioStartTime = Time.unscaledTime;
        }

        #endregion

        #region Update

        public void Update()
        {
            if (shown &&
                data != null &&
                data.ingameMessage.audioDuration > 0 &&
                audioPlayer != null && audioPlayer.activeInHierarchy)
            {
                //  calculate progress (and others)
                float elapsedTime = audioStartTime == 0
                    ? 0f
                    : Time.unscaledTime - audioStartTime;
                float duration = data.ingameMessage.audioDuration;

                float timeLeftSeconds;
                float normalizedProgress;

                // When the audio is not playing, either finished or never started, the player
                // shows 0:00 and a full slider.
                if (data.ingameMessage.audioPlaying)
                {
                    timeLeftSeconds = duration - elapsedTime;
                    normalizedProgress = Mathf.Clamp01(elapsedTime / duration);
                }
                else
                {
                    timeLeftSeconds = 0f;
                    normalizedProgress = 1f;
                }

                //  and set the relevant elements
                if (timeLeftSeconds >= 0)
                {
                    TimeSpan t = TimeSpan.FromSeconds(timeLeftSeconds);
                    // Prints whole minutes and then zero-padded seconds, so 75.4 s becomes 1:15.
                    string answer = string.Format("{0}:{1:00}",
                                                   (int)t.TotalMinutes,
                                                   t.Seconds);

                    audioPlayerDurationText.Text = answer;
                    audioPlayerProgressSlider.value = normalizedProgress;
                }
            }
        }

        #endregion

        #region TooltipData

        public class IngameMessageData : TooltipManager.TooltipData
        {
            public IngameMessageThread ingameMessageThread;
            public IngameMessage ingameMessage;

            /// <summary>
            /// Messages without audio use their delay as the display duration, while audio messages
            /// get a duration of 0. MessageGroupManager then falls back to its default display time
            /// for them.
            /// </summary>
            public static IngameMessageData ForIngameMessage(IngameMessageThread thread, IngameMessage message)
            {
                var answer = new IngameMessageData();
                answer.ingameMessage = message;
                answer.ingameMessageThread = thread;

                //  don't use the default duration, but determine it
                answer.duration = string.IsNullOrEmpty(message.messageAudioKey)
                                       ? message.delay
                                       : default(float);

                return answer;
            }
        }

        #endregion
    }
}
