/*
 * Pairs a lookup key with an audio file name, plus a runtime clip that is excluded from
 * serialization.
 */
using UnityEngine;

namespace net.fendenor.gaminglib.audio
{
    [System.Serializable]
    public class AudioConfig
    {
        public string key;
        public string audioFile;
        [System.NonSerialized]
        public AudioClip audioClip = null;

        public string ResourceName
        {
            get
            {
                // Only the last extension is removed, so "music/theme.v2.ogg" gives
                // "music/theme.v2". A name without a dot is returned unchanged.
                int extensionPosition = audioFile.LastIndexOf('.');
                if (extensionPosition == -1)
                    return audioFile;

                return audioFile.Substring(0, extensionPosition);
            }
        }
    }

}
