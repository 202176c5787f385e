/*
 * Background music that picks a random clip from soundClips in Awake and shows its name in a UI
 * Text. In Start, it routes the base class's audio source to the configured mixer group.
 */
namespace HardCrash
{
    using MoreMountains.HighroadEngine;
    using UnityEngine;
    using UnityEngine.Audio;
    using UnityEngine.UI;

    public class MusicManager : BackgroundMusic
    {
        [Tooltip("UI Text for music track information.")]
        [SerializeField]
        protected Text musicText;

        [Tooltip("Random sound clip will be chosen from this array.")]
        [SerializeField]
        protected AudioClip[] soundClips;

        [Tooltip("Audio mixer group for music")]
        [SerializeField]
        protected AudioMixerGroup mixerGroup;

        public virtual void Awake()
        {
            if (musicText == null)
            {
                // A missing Text only logs an error; clip selection still runs and only the label
                // step is skipped.
                Logger.LogError("MusicManager need a UI Text object to show music track info.");
            }
            else
            {
                musicText.text = string.Empty;
            }

            // Random.Range with int bounds excludes the maximum, so any index from 0 to Length-1
            // can be chosen. With an empty array, the SoundClip already set on the component is
            // kept.
            if (soundClips.Length > 0)
            {
                SoundClip = soundClips[Random.Range(0, soundClips.Length)];
            }

            if (SoundClip != null && musicText != null)
            {
                musicText.text = "Music: " + SoundClip.name;
            }
        }

        public override void Start()
        {
            base.Start();
            _source.outputAudioMixerGroup = mixerGroup;
        }
    }
}
