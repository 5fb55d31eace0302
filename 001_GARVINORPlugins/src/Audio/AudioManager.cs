/*
 * Plays music and sound effects by name on three AudioSources: bgmAudioSrc, unscaledSFXAudioSrc
 * and timeScaledSFXAudioSrc. The name-to-clip lookups are rebuilt from paired serialized key and
 * value lists each time Unity deserializes the component. Every public Play call goes through
 * PlayAudioClip, which remembers the last name started on each channel so it can skip restarting a
 * clip that is still playing. Both SFX sources share one remembered name.
 */
namespace GARVINOR.Plugins.Audio
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Serialization;
    using GARVINOR.Plugins.Transform;
    using HeavyDutyInspector;

    public class AudioManager : AdvancedMonoBehaviour, ISerializationCallbackReceiver
    {
        public static AudioManager Instance { get; private set; }

        [SerializeField] private AudioSource bgmAudioSrc;
        /// <summary>
        /// Data serialized under the name sfxAudioSrc still loads into this field.
        /// </summary>
        [FormerlySerializedAs("sfxAudioSrc")]
        [SerializeField] private AudioSource unscaledSFXAudioSrc;
        [SerializeField] private AudioSource timeScaledSFXAudioSrc;
        /// <summary>
        /// The key lists and the hidden value lists are parallel: index i of a key list names the
        /// clip at index i of the matching value list.
        /// </summary>
        [Dictionary("bgmClipsByNameValues")]
        [SerializeField] public List<string> bgmClipsByNameKeys;
        [Dictionary("sfxClipsByNameValues")]
        [SerializeField] public List<string> sfxClipsByNameKeys;
        [HideInInspector] public List<AudioClip> sfxClipsByNameValues;
        [HideInInspector] public List<AudioClip> bgmClipsByNameValues;
        /// <summary>
        /// Runtime lookups filled from the lists. They are not serialized themselves, because Unity
        /// does not serialize Dictionary fields.
        /// </summary>
        private Dictionary<string, AudioClip> sfxClipsByName = new Dictionary<string, AudioClip>();
        private Dictionary<string, AudioClip> bgmClipsByName = new Dictionary<string, AudioClip>();

        private string currentBGMName;
        private string currentSFXName;

        public AudioManager() // uninstantiated version : "new AudioManager();" instead of "AddComponent<AudioManager>();"
        {
            Instance = this;
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // Runs after every deserialization, so the lookups always match the serialized lists.
            this.InitDictionary(bgmClipsByNameKeys, bgmClipsByNameValues, ref bgmClipsByName);
            this.InitDictionary(sfxClipsByNameKeys, sfxClipsByNameValues, ref sfxClipsByName);
        }

        public void PlayBGM(string bgmName)
        {
            // Music defaults to not restarting, so asking for the track already playing leaves it
            // running.
            PlayBGM(bgmName, false);
        }

        public void PlayBGM(string bgmName, bool forceRestart)
        {
            PlayAudioClip(bgmName, forceRestart, bgmAudioSrc, ref currentBGMName, bgmClipsByName);
        }

        public void PlaySFX(string sfxName)
        {
            // Effects default to forceRestart true, so repeating the same effect starts it again
            // from the beginning.
            PlaySFX(sfxName, true);
        }

        public void PlaySFX(string sfxName, bool forceRestart)
        {
            PlayAudioClip(sfxName, forceRestart, unscaledSFXAudioSrc, ref currentSFXName, sfxClipsByName);
        }

        public void PlayTimeScaledSFX(string sfxName)
        {
            PlayTimeScaledSFX(sfxName, true);
        }

        public void PlayTimeScaledSFX(string sfxName, bool forceRestart)
        {
            // Passes the same currentSFXName as PlaySFX, so the skip check compares against the
            // SFX last started on either source, while isPlaying is read from this source.
            PlayAudioClip(sfxName, forceRestart, timeScaledSFXAudioSrc, ref currentSFXName, sfxClipsByName);
        }

        private void PlayAudioClip(string audioClipName, bool forceRestart, AudioSource audioSrc, ref string currentAudioClipName, Dictionary<string, AudioClip> audioClips)
        {
            // Skips only when all three hold: no forced restart, the source still playing, and the
            // same name as last time. For example, two PlayBGM calls with one name leave the first
            // play running, but once it has stopped a further call starts it again.
            if (!forceRestart && audioSrc.isPlaying && currentAudioClipName == audioClipName)
            {
                return;
            }
            // A name missing from the lookup throws KeyNotFoundException from the Dictionary
            // indexer before the source is touched.
            AudioClip clip = audioClips[audioClipName];
            audioSrc.clip = clip;
            audioSrc.Play();
            // Recorded only after Play, so a failed lookup leaves the remembered name unchanged.
            currentAudioClipName = audioClipName;
        }

        [System.Serializable]
        protected struct BGM
        {
            public string name; //name of the bgm
            public AudioClip[] clips;
        }
    }
}
