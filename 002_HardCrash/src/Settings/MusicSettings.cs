/*
 * Holds music and sound levels in the 0–1 range, saved and restored as JSON, and pushes them to
 * the Master mixer's exposed parameters as decibels. A single instance is created lazily, and the
 * constructor sets both levels to 0.75 and loads the mixer from Resources. Load overwrites the
 * fields from JSON, falls back to the defaults on an exception, then assigns through the setters
 * so the values are clamped and sent to the mixer.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;


namespace HardCrash.Settings
{
    [Serializable]
    public class MusicSettings
    {
        /// <summary>
        /// This field is protected and carries no SerializeField, so JsonUtility leaves it out and
        /// only the two levels are saved.
        /// </summary>
        protected AudioMixer mixer;
        [SerializeField]
        protected float musicValue;
        [SerializeField]
        protected float soundValue;

        public float MusicVolume
        {
            // Linear map from 0 → -80 dB to 1 → 0 dB, so the default 0.75 gives -20 dB.
            get { return musicValue * 80.0f - 80.0f; }
        }
        public float MusicValue
        {
            get { return musicValue; }
            set { musicValue = Mathf.Clamp01(value); mixer.SetFloat("MusicVolume", MusicVolume); }
        }
        public float SoundVolume
        {
            get { return soundValue * 80.0f - 80.0f; }
        }
        public float SoundValue
        {
            get { return soundValue; }
            set { soundValue = Mathf.Clamp01(value); mixer.SetFloat("SoundVolume", SoundVolume); }
        }

        protected static MusicSettings instance;
        public static MusicSettings Instance
        {
            get { return instance ?? (instance = new MusicSettings()); }
        }

        public MusicSettings()
        {
            musicValue = 0.75f;
            soundValue = 0.75f;

            mixer = Resources.Load<AudioMixer>("AudioMixers/Master");
        }

        public void Load(string from)
        {
            try
            {
                JsonUtility.FromJsonOverwrite(from, this);
            }
            catch (Exception)
            {
                musicValue = 0.75f;
                soundValue = 0.75f;
            }
            finally
            {
                // Runs after success and after a parse failure alike, so the mixer always receives
                // clamped values.
                MusicValue = Mathf.Clamp01(musicValue);
                SoundValue = Mathf.Clamp01(soundValue);
            }
        }

        public string Save()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
