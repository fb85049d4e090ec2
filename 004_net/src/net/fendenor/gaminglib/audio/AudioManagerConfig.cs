/*
 * Reads the audio config JSON from Resources into configList with JsonUtility, then indexes it by
 * key in configMap. AudioManager walks the list by position to load clips and looks sounds up by
 * key. Use Load rather than the constructor, since only Load builds configMap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.gaminglib.audio
{
    [Serializable]
    public class AudioManagerConfig
    {
        public const string AUDIO_FILES_PATH = "Assets/Sounds/Resources";
        public const string CONFIG_TEXT_ASSET_PATH = "Audio/audioConfig";
        public const string CONFIG_FILE = "Assets/Resources/Audio/audioConfig.json";

        public List<AudioConfig> configList;

        /// <summary>
        /// Private and unmarked, so JsonUtility skips it and Load builds it instead.
        /// </summary>
        private Dictionary<string,AudioConfig> configMap;

        public AudioManagerConfig()
        {
        }

        public int Count
        {
            get { return (configList == null) ? 0 : configList.Count; }
        }

        public AudioConfig this[int index]
        {
            get { return configList[index]; }
        }

        public AudioConfig GetAudioConfig(string key)
				{
            AudioConfig result = null;
            configMap.TryGetValue(key, out result);
            return result;
        }

        public static AudioManagerConfig Load()
        {
            TextAsset configTxt = Resources.Load(CONFIG_TEXT_ASSET_PATH) as TextAsset;
            AudioManagerConfig manager = JsonUtility.FromJson<AudioManagerConfig>(configTxt.text);
            if (manager == null) {
                manager = new AudioManagerConfig();
            }
            manager.configMap = new Dictionary<string, AudioConfig>();

            if (manager.configList != null) {
                foreach (AudioConfig config in manager.configList) {
                    // A repeated key keeps its last entry, and a null key throws.
                    manager.configMap[config.key] = config;
                }
            }
            
            return manager;
        }
    }
}
