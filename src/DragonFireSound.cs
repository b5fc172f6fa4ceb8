/*
 * Wraps the Wwise sound engine (AkSoundEngine) in static helpers that post events, triggers,
 * states, switches and RTPC values. Each event post first goes through CheckIfShouldPlaySound,
 * where soundFilterer subscribers can veto it. After the engine is called, OnSoundPlayed
 * subscribers are notified. A game object without an AkGameObj is registered on first use, with a
 * listener mask chosen by whether it has a RectTransform. Positional sounds and duration queries
 * use helper objects kept under a lazily created container that survives scene loads.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace PrivoTro.DragonFire
{
    public static class DragonFireSound
    {
        /// <summary>
        /// Listener indices. The masks below shift 1 by these, so NON_UI_LISTENER_MASK is 1 and
        /// UI_LISTENER_MASK is 2, while ALL_LISTENER_MASK sets all eight low bits.
        /// </summary>
        public const int NON_UI_LISTENER = 0, UI_LISTENER = 1;
        public const int UI_LISTENER_MASK = 1 << UI_LISTENER;
        public const int NON_UI_LISTENER_MASK = 1 << NON_UI_LISTENER;
        public const int ALL_LISTENER_MASK = 255;

        /// <summary>
        /// RTPC names driven by SetSfxVolume and SetMusicVolume; the engine looks these up by name.
        /// </summary>
        private const string SfxVolume = "SFX_Volume";
        private const string MusicVolume = "Music_Volume";

        private static GameObject _soundContainer;
        private static GameObject _soundInfoContainer;

        public delegate bool SoundFilter(string eventName, GameObject gameObject);

        private static SoundFilter soundFilter;

        public delegate void SoundPlayed(string eventName, GameObject gameObject);

        private static SoundPlayed soundPlayed;

        /// <summary>
        /// Static accessors marked Synchronized lock on the DragonFireSound type, so concurrent add
        /// and remove calls cannot lose a subscription.
        /// </summary>
        public static event SoundPlayed OnSoundPlayed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { soundPlayed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { soundPlayed -= value; }
        }

        public static event SoundFilter soundFilterer
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { soundFilter += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { soundFilter -= value; }
        }

        /// <summary>
        /// Created on first access and kept across scene loads. Unity's overloaded == treats a
        /// destroyed object as null, so a destroyed container is recreated here.
        /// </summary>
        private static GameObject soundContainer
        {
            get
            {
                if (_soundContainer == null)
                {
                    _soundContainer = new GameObject("SoundContainer");
                    GameObject.DontDestroyOnLoad(_soundContainer);
                }
                return _soundContainer;
            }
        }

        /// <summary>
        /// Child of soundContainer, registered with the engine once, so EventDuration has an
        /// emitter without needing a caller object.
        /// </summary>
        private static GameObject soundInfoContainer
        {
            get
            {
                if (_soundInfoContainer == null)
                {
                    _soundInfoContainer = new GameObject("SoundInfoContainer");
                    _soundInfoContainer.transform.SetParent(soundContainer.transform);
                    AkSoundEngine.RegisterGameObj(_soundInfoContainer, _soundInfoContainer.name);
                    AkSoundEngine.SetActiveListeners(_soundInfoContainer, NON_UI_LISTENER);
                }
                return _soundInfoContainer;
            }
        }

        // Sound events
        public static uint PlaySoundEvent(this Behaviour owner, string soundEvent)
        {
            return PostEvent(soundEvent, owner.gameObject);
        }

        /// <summary>
        /// Returns the engine's playing id, or 0 when the name is empty or a filter rejects it. The
        /// engine callback is built only when onEvent or onDuration is given. It routes AK_Duration
        /// to onDuration and AK_EndOfEvent to onEvent, passing the original game object.
        /// </summary>
        public static uint PostEvent(this string eventName, GameObject gameObject, Action<GameObject, AkCallbackType, AkCallbackManager.AkEventCallbackInfo> onEvent = null, Action<AkCallbackManager.AkDurationCallbackInfo> onDuration = null)
        {
            if (CheckIfShouldPlaySound(eventName, gameObject))
            {
                AkCallbackManager.EventCallback eventCallback = null;
                if (onEvent != null || onDuration != null)
                {
                    eventCallback = (in_cookie, in_type, in_info) =>
                    {
                        if (onDuration != null && in_type == AkCallbackType.AK_Duration)
                        {
                            onDuration((AkCallbackManager.AkDurationCallbackInfo)in_info);
                        }

                        if (onEvent != null && in_type == AkCallbackType.AK_EndOfEvent)
                        {
                            onEvent(gameObject, in_type, (AkCallbackManager.AkEventCallbackInfo)in_info);
                        }
                    };
                }

                // Objects that already carry AkGameObj are left untouched; others are registered
                // here with a mask based on their transform type. For example, an object with a
                // RectTransform gets 1 << 1 = 2, while a world object gets 1 << 0 = 1. Adding
                // AkGameObj with that mask makes this check fail next time, so registration
                // happens once per object.
                if (gameObject != null && gameObject.GetComponent<AkGameObj>() == null)
                {
                    int mask;
                    if (gameObject.transform is RectTransform)
                    {
                        mask = UI_LISTENER_MASK;
                    } else
                    {
                        mask = NON_UI_LISTENER_MASK;
                    }
                    AkSoundEngine.RegisterGameObj(gameObject, gameObject.name, (uint)mask);
                    AkSoundEngine.SetActiveListeners(gameObject, (uint)mask);

                    var akGameObj = gameObject.GetOrAddComponent<AkGameObj>();
                    if (akGameObj != null)
                    {
                        akGameObj.listenerMask = mask;
                    }
                }


                var id = AkSoundEngine.PostEvent(eventName, gameObject, (uint)AkCallbackType.AK_EndOfEvent | (uint)AkCallbackType.AK_Duration, eventCallback);
                if (soundPlayed != null)
                {
                    soundPlayed(eventName, gameObject);
                }
                return id;

            }
            return 0;
        }

        /// <summary>
        /// Posts on the Music singleton's object so the sound uses its registration; returns 0 when
        /// there is no instance.
        /// </summary>
        public static uint PostEvent(string eventName)
        {
            if (OnDemandSingletonMonoBehaviour<Music>.Instance != null)
            {
                return PostEvent(eventName, OnDemandSingletonMonoBehaviour<Music>.Instance.gameObject);
            }
            return 0;
        }

        /// <summary>
        /// The filter sees a null game object here because the emitter is created only after the
        /// check passes, so nothing is created for a rejected event.
        /// </summary>
        public static uint PostEvent(string eventName, Vector3 position, Action<GameObject, AkCallbackType, AkCallbackManager.AkEventCallbackInfo> onEvent = null)
        {
            if (CheckIfShouldPlaySound(eventName, null))
            {
                var gameObject = new GameObject("Sound" + eventName);
                // With worldPositionStays false the local transform is kept, and the next line
                // then sets the world position directly.
                gameObject.transform.SetParent(soundContainer.transform, false);
                gameObject.transform.position = position;
                AkSoundEngine.SetActiveListeners(gameObject, NON_UI_LISTENER_MASK);

                // Only end of event is requested, so the temporary object is destroyed in this
                // callback, with or without onEvent.
                AkCallbackManager.EventCallback eventCallback = (in_cookie, in_type, in_info) =>
                {
                    if (onEvent != null)
                    {
                        onEvent(gameObject, in_type, (AkCallbackManager.AkEventCallbackInfo)in_info);
                    }
                    if (in_type == AkCallbackType.AK_EndOfEvent)
                    {
                        GameObject.Destroy(gameObject);
                    }
                };
                var id = AkSoundEngine.PostEvent(eventName, gameObject, (uint)AkCallbackType.AK_EndOfEvent, eventCallback);
                if (soundPlayed != null)
                {
                    soundPlayed(eventName, gameObject);
                }
                return id;

            }
            return 0;
        }

        public static void Trigger(string trigger, GameObject gameObject)
        {
            AkSoundEngine.PostTrigger(trigger, gameObject);
        }

        public static void StopEvent(uint id)
        {
            AkSoundEngine.StopPlayingID(id);
        }

        /// <summary>
        /// The playing id from this post is dropped, so this event cannot be stopped through
        /// StopEvent. Only AK_Duration info reaches onDuration, and nothing is invoked when
        /// onDuration is null.
        /// </summary>
        public static void EventDuration(string eventName, Action<AkCallbackManager.AkDurationCallbackInfo> onDuration = null)
        {
            AkCallbackManager.EventCallback eventCallback = null;
            eventCallback = (in_cookie, in_type, in_info) =>
            {
                if (in_type == AkCallbackType.AK_Duration && onDuration != null)
                {
                    var info = (AkCallbackManager.AkDurationCallbackInfo)in_info;
                    onDuration(info);
                }
            };

            AkSoundEngine.PostEvent(eventName, soundInfoContainer, (uint)AkCallbackType.AK_Duration, eventCallback);
        }

        // AudioState
        public static void SetState(string group, string eventState)
        {
            AkSoundEngine.SetState(group, eventState);
        }

        public static void SetSwitch(string group, string eventState, GameObject gameObject)
        {
            AkSoundEngine.SetSwitch(group, eventState, gameObject);
        }

        // AudioRTPC
        public static void SetRTCP(string RPCName, float value)
        {
            AkSoundEngine.SetRTPCValue(RPCName, value);
        }

        public static void SetRTCP(string RPCName, float value, GameObject gameObject)
        {
            AkSoundEngine.SetRTPCValue(RPCName, value, gameObject);
        }

        /// <summary>
        /// Empty or null names never play. Each filter is invoked separately from the invocation
        /// list, because calling a multicast bool delegate directly would return only the last
        /// handler's result. Any single false vetoes the sound, and with no filters every named
        /// event passes.
        /// </summary>
        private static bool CheckIfShouldPlaySound(string eventName, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(eventName))
                return false;

            if (soundFilter != null)
            {
                foreach (SoundFilter filter in soundFilter.GetInvocationList())
                {
                    if (!filter(eventName, gameObject))
                        return false;
                }
            }

            return true;
        }

        public static void SetSfxVolume(float volume)
        {
            SetRTCP(SfxVolume, volume);
        }

        public static void SetMusicVolume(float volume)
        {
            SetRTCP(MusicVolume, volume);
        }
    }
}
