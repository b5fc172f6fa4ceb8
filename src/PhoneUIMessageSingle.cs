/*
 * Displays one message: the avatar from PhoneUIMessageAvatars, the actor id as the name, the
 * message text, and an audio player only for audio messages. For audio, it waits for the message
 * assets and then fills in the duration through a callback. Play both starts the sound and toggles
 * a coroutine that moves the slider. StopPlayingAnimation resets the icon, the slider and the
 * coroutine handle.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace PrivoTro.DragonFire
{
    public class PhoneUIMessageSingle : MonoBehaviour
    {
        public Image actorImage;
        public Image actorImage2;

        public DragonFireText actorName;
        public DragonFireText actorName2;

        public DragonFireText messageText;
        public RectTransform audioPlayer;
        public DragonFireText duration;

        public Sprite playSprite;
        public Sprite pauseSprite;


        public void Init(IngameMessage inGameMessage)
        {
            // With an empty actorId the error is logged and the images keep whatever sprites they
            // had before.
            if (string.IsNullOrEmpty(inGameMessage.actorId) == false)
            {
                Sprite actorIcon = PhoneUIMessageAvatars.Instance[inGameMessage.actorId];
                actorImage.sprite = actorIcon;
                actorImage2.sprite = actorIcon;
            }
            else
            {
                Debug.LogError( "Missing actorId" );
            }

            if( actorName != null )
            {
                actorName.Text = inGameMessage.actorId;
            }
            if( actorName2 != null )
            {
                actorName2.Text = inGameMessage.actorId;
            }

            messageText.Text = inGameMessage.message;

            audioPlayer.gameObject.SetActive( inGameMessage.hasAudioMessage );

            // Kept for the later audio calls (PrepareAudio, Play, StopPlaying), which all act on
            // this message.
            this.inGameMessage = inGameMessage;
            if( inGameMessage.hasAudioMessage )
            {
                StartCoroutine( PrepareAudio() );
            }
        }

        public Image audioPlayerImage;
        public Slider audioPlayerSlider;

        private IngameMessage inGameMessage;
        private Coroutine playingAnimation;

	    private float messageDuration;

        private IEnumerator PrepareAudio()
        {
            yield return inGameMessage.PrepareAssets();
            // Left blank until GetDuration invokes SetDurationText.
            duration.Text = string.Empty;
            inGameMessage.GetDuration(SetDurationText);
        }
	    
	    private void SetDurationText(float duration)
	    {		    
		    var timeSpan = TimeSpan.FromSeconds( duration );
		    // Minutes are whole minutes and seconds are padded to two digits; for example, 75.4 s
		    // gives TotalMinutes 1.26 and Seconds 15, shown as "1:15".
		    var durationText = string.Format( "{0}:{1:00}" , ( int )timeSpan.TotalMinutes , timeSpan.Seconds );
		    this.duration.Text = durationText;
	    }
	    
        public void Play()
        {
            audioPlayerImage.sprite = pauseSprite;
            inGameMessage.PlaySound();

            // A press while a playback coroutine is running goes on to StopPlaying, which stops
            // the sound and restores the play sprite.
            if( playingAnimation != null )
            {
                StopPlaying();
            }
            else
            {
                playingAnimation = StartCoroutine( Playing() );
            }
        }

        public IEnumerator Playing()
        {
            // Progress uses scaled Time.time. For example, with a 4 s duration, 1 s elapsed sets
            // the slider to 0.25. With a duration of 0 or less the loop never runs and the player
            // resets at once.
            float initialTime = Time.time;
            float time = 0;
            float duration = inGameMessage.audioDuration;

            while( time < duration )
            {
                yield return null;

                time = Time.time - initialTime;
                float progress = Mathf.Clamp01( time / duration );
                audioPlayerSlider.value = progress;
            }

            StopPlayingAnimation();
        }

        public void StopPlaying()
        {
            inGameMessage.StopSound();
            StopPlayingAnimation();
        }

        private void StopPlayingAnimation()
        {
            if( playingAnimation != null )
            {
                StopCoroutine( playingAnimation );
            }

            audioPlayerImage.sprite = playSprite;
            audioPlayerSlider.value = 0;
            playingAnimation = null;
        }
    }
}
