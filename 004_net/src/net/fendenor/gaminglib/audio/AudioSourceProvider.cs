/*
 * Holds the three AudioSources that AudioManager plays through: music, overlapping one-shot
 * effects and one stoppable effect. They are added in Start and begin muted when the injected
 * SettingsModel has sound off; Mute later sets all three together.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy;

namespace net.fendenor.gaminglib.audio
{
    public class AudioSourceProvider : View
    {
        [Inject]
        public SettingsModel SettingsModel { get; set; }

        public AudioSource musicAudioSource { get; private set; }
        public AudioSource sfxAudioSource { get; private set; }
        public AudioSource stoppableSfxAudioSource { get; private set; }

        protected override void Start()
        {
            base.Start();

            // Keeps the object, and with it the sources, across scene loads.
            DontDestroyOnLoad(gameObject);

            musicAudioSource = gameObject.AddComponent<AudioSource>();
            sfxAudioSource = gameObject.AddComponent<AudioSource>();
            stoppableSfxAudioSource = gameObject.AddComponent<AudioSource>();

            musicAudioSource.mute = !SettingsModel.SoundOn;
            sfxAudioSource.mute = !SettingsModel.SoundOn;
            stoppableSfxAudioSource.mute = !SettingsModel.SoundOn;
        }

        public void Mute(bool mute)
        {
            // Before Start the sources are null and muting is skipped; Start then applies SoundOn
            // instead.
            if (musicAudioSource != null)
            {
                musicAudioSource.mute = mute;
            }
            if (sfxAudioSource != null)
            {
                sfxAudioSource.mute = mute;
            }
            if (stoppableSfxAudioSource != null)
            {
                stoppableSfxAudioSource.mute = mute;
            }
        }
    }
}
