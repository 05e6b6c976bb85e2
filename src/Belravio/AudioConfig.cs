/*
 * Holds the background music and sound-effect clips, and whether to create an audio listener, as
 * one asset from Resources. The asset is read through a static Instance that loads it on first
 * use.
 */
using UnityEngine;

namespace Belravio
{
    /// <summary>
    /// オーディオの各種設定を保持するScriptableObject。Resources/AudioConfigから読み込まれる。
    /// </summary>
    public class AudioConfig : ScriptableObject
    {
        public AudioListConfig BGM;

        public AudioListConfig SE;

        public bool CreateAudioListener = true;

        [System.Serializable]
        public class AudioListConfig
        {
            public AudioClip[] AudioList;
        }

        private static AudioConfig _instance;

        public static AudioConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    // A missing asset leaves Instance null, and the load is retried next time.
                    _instance = Resources.Load<AudioConfig>("AudioConfig");
                }

                return _instance;
            }
        }
    }
}
