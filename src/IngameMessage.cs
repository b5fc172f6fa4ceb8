/*
 * Holds one chat-style message loaded from data, with optional voice audio played through the
 * sound layer. PrepareAssets is a coroutine that loads the message sound bank and avatar bundle,
 * then the voicemail bank and the cached audio length when the message has audio. PlaySound,
 * StopSound and the end-of-event callback all work through the stored playing ID that audioPlaying
 * reports. Dismiss and Reset flip the dismissed flag so a message can be shown again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class IngameMessage
	{
		[NonSerialized]
		public const float defaultDelay = 8f;

		public const string voiceMessagesSoundBankName = "Voicemails";

		public const string messagesSoundBankName = "SoundBank_Messages";

		public int id;

		public string actorId;

		public bool leftSide;

		public string messageTextKey;

		public string messageAudioKey;

		public bool forcedMessage;

		public bool playNext;

		public float delay;

		public bool hasBeenSynced;

		[NonSerialized]
		public DateTime time;

		/// <summary>
		/// Holds the ID returned by PostEvent. AudioCallback clears it when that event ends, and
		/// Reset also clears it.
		/// </summary>
		private uint? currentlyPlayingSound;

		private float? _audioDuration = null;

		public bool dismissed
		{
			get;
			private set;
		}

		public bool audioPlaying => currentlyPlayingSound.HasValue;

		public float audioDuration => _audioDuration ?? 0f;

		/// <summary>
		/// The first call asks the sound layer for the event length and caches it when the reply
		/// arrives, so its callback runs later. Later calls invoke the callback at once from the
		/// cache. The length arrives in milliseconds, so 2500 becomes 2.5 seconds.
		/// </summary>
		public void GetDuration(Action<float> callback)
		{
			if (!_audioDuration.HasValue)
			{
				DragonFireSound.EventDuration(messageAudioKey, delegate (AkCallbackManager.AkDurationCallbackInfo result)
				{
					_audioDuration = result.fDuration / 1000f;

					if (callback != null)
						callback(_audioDuration.Value);
				});
			}
			else
			{
				if (callback != null)
					callback(_audioDuration.Value);
			}
		}

		public bool audioReady => !hasAudioMessage || SoundBankCache.IsLoaded("Voicemails");

		/// <summary>
		/// Both this and received use the same test: a time still at its default means the message
		/// has not arrived.
		/// </summary>
		public bool hasBeenRead => time != default(DateTime);

		public bool received => time != default(DateTime);

		public string message => LocalizationManager.Instance.GetText(messageTextKey);

		public bool hasAudioMessage => !string.IsNullOrEmpty(messageAudioKey);

		public IEnumerator PrepareAssets()
		{
			SoundBankCache.Load("SoundBank_Messages");
			yield return AssetManagement.Instance.AssetCache.PrepareBundlesForAssets(new string[1]
			{
				"PhoneUIMessageAvatars"
			});
			while (!SoundBankCache.IsLoaded("SoundBank_Messages"))
			{
				yield return null;
			}
			if (!string.IsNullOrEmpty(messageAudioKey))
			{
				if (!audioReady)
				{
					yield return SoundBankCache.LoadAsync("Voicemails");
				}
				// Called with no callback only to fill the duration cache, and only after the
				// voicemail bank wait above.
				GetDuration(null);
			}
		}

		public void PlaySound()
		{
			StopSound();
			currentlyPlayingSound = DragonFireSound.PostEvent(messageAudioKey, AssetManagement.Instance.gameObject, AudioCallback);
		}

		public void StopSound()
		{
			if (currentlyPlayingSound.HasValue)
			{
				DragonFireSound.StopEvent(currentlyPlayingSound.Value);
			}
		}

		private void AudioCallback(GameObject go, AkCallbackType callbackType, AkCallbackManager.AkEventCallbackInfo callbackInfo)
		{
			// Comparing the playing ID means a late end event from a sound that PlaySound replaced
			// cannot clear the newer sound's ID.
			if (callbackType == AkCallbackType.AK_EndOfEvent && callbackInfo.playingID == currentlyPlayingSound)
			{
				currentlyPlayingSound = null;
			}
		}

		public void Dismiss()
		{
			dismissed = true;
			StopSound();
		}

		public bool IsLeftSide()
		{
			return leftSide;
		}

		/// <summary>
		/// Forgets the playing ID without stopping the event, so audioPlaying turns false at once.
		/// </summary>
		public void Reset()
		{
			dismissed = false;
			currentlyPlayingSound = null;
		}
	}
}
