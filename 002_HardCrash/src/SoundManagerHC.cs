/*
 * Sends every AudioSource returned by the base sound manager's one-shot and loop methods to a
 * configured mixer group, so that group's volume applies to all game sounds. The base call does
 * the playing, and only the output group is changed afterwards.
 */
using UnityEngine;
using UnityEngine.Audio;
using MoreMountains.HighroadEngine;

namespace HardCrash
{
    public class SoundManagerHC : SoundManager
    {
        [SerializeField]
        protected AudioMixerGroup mixerGroup;

        public override AudioSource PlaySound(AudioClip sfx, Vector3 location, bool shouldDestroyAfterPlay = true)
        {
            var audioSource = base.PlaySound(sfx, location, shouldDestroyAfterPlay);
            audioSource.outputAudioMixerGroup = this.mixerGroup;
            return audioSource;
        }

        public override AudioSource PlayLoop(AudioClip Sfx, Vector3 Location)
        {
            var audioSource = base.PlayLoop(Sfx, Location);
            audioSource.outputAudioMixerGroup = this.mixerGroup;
            return audioSource;
        }
    }
}
