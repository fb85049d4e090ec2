/*
 * Plays music and sound effects by string key. Initialize creates one AudioSourceProvider object
 * and loads every configured clip from Resources; after that, PlaySfx, PlayMusic and the stop
 * methods look up the key's AudioConfig and drive one of three sources. One-shot effects overlap
 * on a shared source, while stoppable and looping effects share a second source that holds one
 * clip at a time, and music loops on a third. A fade-out runs as a coroutine whose handle is kept
 * in volumeDecreasing, and PlayMusic, StopMusic and a new fade cancel it first.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using strange.extensions.context.impl;
using strange.extensions.mediation.impl;
using net.fendenor.gaminglib.util;

namespace net.fendenor.gaminglib.audio
{
    /// <summary>
    /// An implementation of IAudioManager.
    /// </summary>
    public class AudioManager : IAudioManager
    {
        /// <summary>
        /// Null until Initialize runs. GetAudioConfig dereferences it, so a key-based call that
        /// reaches the lookup before then throws.
        /// </summary>
        private AudioManagerConfig configuration;
        /// <summary>
        /// Handle of the running fade-out coroutine, or null when none runs. It is kept so the fade
        /// can be stopped when music is played, stopped or faded again.
        /// </summary>
        private IEnumerator volumeDecreasing;
        private AudioSourceProvider audioSourceProvider;

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public net.fendenor.gaminglib.logger.IPeakLogger PeakLogger { get; set; }

        public void Initialize()
        {
            // This guard keeps a repeated Initialize from creating a second provider object. The
            // configuration is still reloaded each time.
            if (audioSourceProvider == null)
            {
                GameObject audioSourceProviderObject = new GameObject("AudioSourceProvider");
                // Unity runs the provider's Start later, not inside AddComponent. Until then its
                // three sources stay null, and play calls log "Audio source(s) are missing." and
                // return.
                audioSourceProvider = audioSourceProviderObject.AddComponent<AudioSourceProvider>();
            }
            this.LoadConfiguration();
        }

        private void LoadConfiguration()
        {
            configuration = AudioManagerConfig.Load();

            for (int i = 0; i < configuration.Count; i++)
            {
                AudioConfig config = configuration[i];
                // A clip that fails to load is left null and logged. Later calls with that key log
                // again and play nothing.
                config.audioClip = Resources.Load(config.ResourceName) as AudioClip;
                if (config.audioClip == null) {
                    PeakLogger.W("Audio resource not loaded : " + config.key);
                }
            }
        }

        //Playing sound
        public void PlaySfx(string key, bool oneShot = true, bool loop = false)
        {
            AudioConfig config = GetAudioConfig(key);
            if (config == null)
            {
                PeakLogger.W("Audio configration not found for key " + key);
                return;
            }
            if (config.audioClip == null)
            {
                PeakLogger.W("No audio clip attached to config " + key);
                return;
            }
            PlaySfx(config.audioClip, oneShot, loop);
        }

        //Playing sound
        public void PlaySfx(AudioClip audioClip, bool oneShot = true, bool loop = false)
        {
            if (audioSourceProvider == null || audioSourceProvider.sfxAudioSource == null || audioSourceProvider.stoppableSfxAudioSource == null) {
                PeakLogger.W("Audio source(s) are missing.");
                return;
            }
            // A looping sound must be stoppable, so it always goes to the stoppable source.
            if (oneShot && !loop)
            {
                // PlayOneShot lets clips overlap and cannot stop them one by one. A muted source
                // returns before playing, so nothing resumes on unmute.
                if (audioSourceProvider.sfxAudioSource.mute)
                    return;
                audioSourceProvider.sfxAudioSource.PlayOneShot(audioClip);
            }
            else
            {
                if (audioSourceProvider.stoppableSfxAudioSource.mute)
                    return;
                // Only one stoppable sound exists at a time, so the current clip is stopped and
                // replaced. For example, PlaySfx(a, false) then PlaySfx(b, true, true) ends a and
                // loops b.
                if (audioSourceProvider.stoppableSfxAudioSource.clip != null)
                {
                    audioSourceProvider.stoppableSfxAudioSource.Stop();
                }
                audioSourceProvider.stoppableSfxAudioSource.clip = audioClip;
                audioSourceProvider.stoppableSfxAudioSource.loop = loop;
                audioSourceProvider.stoppableSfxAudioSource.Play();
            }
        }

        public void PlayRandomSfx(params string[] keys)
        {
            // Range with int bounds excludes the upper bound, so three keys give index 0, 1 or 2.
            // An empty array gives 0 and keys[0] throws, so pass at least one key.
            int random = UnityEngine.Random.Range(0, keys.Length);
            PlaySfx(keys[random]);
        }

        public void StopSfx(string key)
        {
            AudioConfig config = GetAudioConfig(key);
            // Stops only while the stoppable source still holds this key's clip. If another
            // stoppable sound has already replaced it, the call does nothing.
            if (config != null && config.audioClip != null && audioSourceProvider != null && config.audioClip.Equals(audioSourceProvider.stoppableSfxAudioSource.clip))
            {
                audioSourceProvider.stoppableSfxAudioSource.Stop();
                // Clearing the clip lets the next PlaySfx skip its Stop call. It also keeps a
                // later StopSfx with the same key from matching.
                audioSourceProvider.stoppableSfxAudioSource.clip = null;
            }
        }

        public void PlayMusic(string key)
        {
            // The fade is cancelled and the volume reset to 1 before any early return below. So
            // PlayMusic on a track fading at, say, 0.4 logs "already playing" and leaves it at
            // full volume.
            if (volumeDecreasing != null)
            {
                coroutineRunner.stopCoroutine(volumeDecreasing);
                volumeDecreasing = null;
            }
            if (audioSourceProvider == null || audioSourceProvider.musicAudioSource == null) {
                PeakLogger.W("Audio source(s) are missing.");
                return;
            }
            audioSourceProvider.musicAudioSource.volume = 1f;
                
            AudioConfig config = GetAudioConfig(key);
            if (config == null)
            {
                PeakLogger.W("Audio configration not found for key " + key);
                return;
            }
            if (config.audioClip == null)
            {
                PeakLogger.W("No audio clip attached to config " + key);
                return;
            }

            // Tracks are compared by clip name, not by object.
            if (audioSourceProvider.musicAudioSource.clip != null && audioSourceProvider.musicAudioSource.clip.name.Equals(config.audioClip.name))
            {
                PeakLogger.W("Music already playing : " + key);
                return;
            }

            // A muted source returns before the clip is set, so Mute(false) alone starts no music.
            if (audioSourceProvider.musicAudioSource.mute)
                return;
            audioSourceProvider.musicAudioSource.clip = config.audioClip;
            audioSourceProvider.musicAudioSource.loop = true;
            audioSourceProvider.musicAudioSource.Play();
        }

        public void StopMusic(string key)
        {
            // The fade is cancelled even if the key does not match. A fade at 0.3 on track A
            // followed by StopMusic for key B leaves A playing at 0.3.
            if (volumeDecreasing != null)
            {
                coroutineRunner.stopCoroutine(volumeDecreasing);
                volumeDecreasing = null;
            }
            AudioConfig config = GetAudioConfig(key);
            if (config == null || config.audioClip == null)
            {
                return;
            }

            if (audioSourceProvider != null && config.audioClip.Equals(audioSourceProvider.musicAudioSource.clip))
            {
                audioSourceProvider.musicAudioSource.Stop();
                audioSourceProvider.musicAudioSource.loop = false;
                // Clearing the clip lets a later PlayMusic with the same key pass the "already
                // playing" check.
                audioSourceProvider.musicAudioSource.clip = null;
            }
        }

        public void StopMusicByDecreasingVolume(string key, float duration)
        {
            // A running fade is replaced. The key is not checked against the current track, and if
            // it does not match, the final StopMusic leaves the track playing at volume 0.
            if (volumeDecreasing != null) {
                coroutineRunner.stopCoroutine(volumeDecreasing);
            }
            volumeDecreasing = VolumeDecreasing(key, duration);
            coroutineRunner.startCoroutine(volumeDecreasing);
        }

        public void AdjustMusicVolume(float value, float duration = 0f)
        {
           // This DOTween tween is not stored in volumeDecreasing, so PlayMusic and the fade
           // coroutine write the volume alongside it rather than cancelling it.
           audioSourceProvider.musicAudioSource.DOFade(value, duration);
        }

        public void Mute(bool mute)
        {
            // Before Initialize there is no provider, so the call does nothing.
            if (audioSourceProvider != null)
            {
                audioSourceProvider.Mute(mute);
            }
        }

        private IEnumerator VolumeDecreasing(string key, float duration)
        {
            float currentDuration = 0f;
            // The ramp starts from 1, not from the current volume. With duration 2 and 0.5 s
            // frames, the volume goes 0.75, 0.5, 0.25, 0; a duration of 0 or less stops at once.
            while (currentDuration < duration) {
                currentDuration += Time.deltaTime;
                float rate = 1f - Mathf.Clamp(currentDuration / duration, 0f, 1f);
                audioSourceProvider.musicAudioSource.volume = rate;
                yield return null;
            }
            audioSourceProvider.musicAudioSource.volume = 0f;
            // Cleared before StopMusic so that StopMusic does not try to stop this coroutine from
            // inside itself.
            volumeDecreasing = null;
            StopMusic(key);
        }

        private AudioConfig GetAudioConfig(string key)
        {
			// A missing key is logged here and again by the calling method.
			AudioConfig config = configuration.GetAudioConfig(key);
            if (config == null)
            {
                PeakLogger.W("Audio configuration for '" + key + "' not found.");
                return null;
            }
            return config;
        }
    }
}
