/*
 * Loads SoundBank_BASE on awake, then keeps the SFX and music volumes within 0..1 and forwards
 * every change to DragonFireSound scaled to 0..100. The Pref properties store the level in
 * PlayerPrefs and then set the live level. The live properties change only the running level, so
 * fades and mutes are not saved. originalMusicValue is shared by the fade and the music mute, and
 * -1 means no level is saved.
 */
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class SoundSettingsController : OnDemandSingletonMonoBehaviour<SoundSettingsController>
    {
        /// <summary>
        /// OnAwake loads this bank before it applies either volume.
        /// </summary>
        public const string SoundBank_BASE = "SoundBank_BASE";
        private const string SoundFxOnKey = "SoundFxOn";
        private const string MusicOnKey = "MusicOn";
        private float _soundFxVolume;
        private float _musicVolume;

        protected override bool DestroyOnLoad { get { return true; } }

        protected override void OnAwake()
        {
            SoundBankCache.Load(SoundBank_BASE);

            // Applies the stored music level to the live volume only. The SFX line below goes
            // through the Pref setter instead.
            musicVolume = MusicPrefVolume;

            // Assigning the property to itself clamps the stored SFX value again, writes it back
            // to PlayerPrefs and pushes it to the sound layer through soundFxVolume.
            SoundFxPrefVolume = SoundFxPrefVolume;
        }

        public bool isSoundFxOn
        {
            // A missing key reads as 1.0, so on a first run both sound effects and music count as
            // on.
            get { return SoundFxPrefVolume > 0; }
        }

        public bool isMusicOn
        {
            get { return MusicPrefVolume > 0; }
        }

        public float SoundFxPrefVolume
        {
            get { return PlayerPrefs.GetFloat(SoundFxOnKey, 1.0f); }
            set
            {
                float newSoundFxVolume = Mathf.Clamp01(value);
                PlayerPrefs.SetFloat(SoundFxOnKey, newSoundFxVolume);
                soundFxVolume = newSoundFxVolume;
            }
        }

        public float soundFxVolume
        {
            get { return _soundFxVolume; }
            set
            {
                float newSoundFxVolume = Mathf.Clamp01(value);
                _soundFxVolume = newSoundFxVolume;
                // Scales 0..1 to 0..100; for example, 0.35 sends 35.
                DragonFireSound.SetSfxVolume(newSoundFxVolume * 100);
            }
        }

        public float MusicPrefVolume
        {
            get { return PlayerPrefs.GetFloat(MusicOnKey, 1.0f); }
            set
            {
                float clampedMusicValue = Mathf.Clamp01(value);
                PlayerPrefs.SetFloat(MusicOnKey, clampedMusicValue);
                musicVolume = clampedMusicValue;
            }
        }

        public float musicVolume
        {
            get { return _musicVolume; }
            set
            {
                float clampedMusicValue = Mathf.Clamp01(value);
                _musicVolume = clampedMusicValue;
                DragonFireSound.SetMusicVolume(clampedMusicValue * 100);
            }
        }
        /// <summary>
        /// -1 means no music level is saved. FadeOutMusic and TurnOffMusic save one, and
        /// FadeInMusic, when it finishes, and TurnOnMusic clear it.
        /// </summary>
        float originalMusicValue = -1.0f;
        public void FadeOutMusic(float time = 1.0f)
        {
            originalMusicValue = musicVolume;
            // The step depends on the current frame time. For example, volume 0.8, time 1 and
            // unscaledDeltaTime 0.02 give 50 frames, so the step is -0.016 per frame.
            var musicFadeOutStep = -originalMusicValue / (time / Time.unscaledDeltaTime);
            StartCoroutine(FadeMusic(musicFadeOutStep));
        }

        public void FadeInMusic(float time = 1.0f)
        {
            // Fades in only when a saved level exists, so calling this without an earlier fade-out
            // or mute does nothing.
            if (originalMusicValue != -1)
            {
                var musicFadeOutStep = originalMusicValue / (time / Time.unscaledDeltaTime);
                StartCoroutine(FadeMusic(musicFadeOutStep));
            }
        }

        IEnumerator FadeMusic(float fadeOutStep)
        {
            while(fadeOutStep != 0 || originalMusicValue == -1)
            {
                float newMusicValue = musicVolume + fadeOutStep;
                // A fade-out stops at 0 and keeps originalMusicValue, so a later FadeInMusic or
                // TurnOnMusic can restore it.
                if (fadeOutStep < 0 && newMusicValue <= 0.0f)
                {
                    fadeOutStep = 0;
                    newMusicValue = 0;
                }
                else if(fadeOutStep > 0 && musicVolume >= originalMusicValue )
                {
                    newMusicValue = originalMusicValue;
                    originalMusicValue = -1;
                    fadeOutStep = 0; 
                }

                musicVolume = newMusicValue;
                yield return null;
            }
        }

        float originalFxValue = -1f;
        public void TurnOnFx()
        {
            if (originalFxValue != -1)
            {
                soundFxVolume = originalFxValue;
                originalFxValue = -1.0f;
            }
        }

        public void TurnOffFx()
        {
            // Saves the level only when none is saved yet, so a second TurnOffFx does not
            // overwrite the saved value with 0.
            if (originalFxValue == -1)
                originalFxValue = soundFxVolume;

            soundFxVolume = 0;
        }

        public void TurnOnMusic()
        {
            if (originalMusicValue != -1)
            {
                musicVolume = originalMusicValue;
                originalMusicValue = -1.0f;
            }
        }

        public void TurnOffMusic()
        {
            if (originalMusicValue == -1)
            {
                // Saves the stored PlayerPrefs level rather than the live level, and only if no
                // level is saved yet. After a FadeOutMusic, the level from before the fade is
                // kept.
                originalMusicValue = MusicPrefVolume;
            }

            musicVolume = 0;
        }
    }
}
