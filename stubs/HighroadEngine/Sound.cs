// A plain stand-in for the racing kit, written from this game's calls: sound, music and the start
// screen's scene changes.
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreMountains.Tools;

namespace MoreMountains.HighroadEngine
{
    public class SoundManager : Singleton<SoundManager>
    {
        public float SfxVolume = 1f;

        /// <summary>An AudioSource at the place, playing once and gone when the clip ends.</summary>
        public virtual AudioSource PlaySound(AudioClip sfx, Vector3 location, bool shouldDestroyAfterPlay = true)
        {
            var source = Play(sfx, location, false);
            if (shouldDestroyAfterPlay)
            {
                Destroy(source.gameObject, sfx.length);
            }
            return source;
        }

        public virtual AudioSource PlayLoop(AudioClip Sfx, Vector3 Location) => Play(Sfx, Location, true);

        AudioSource Play(AudioClip clip, Vector3 location, bool loop)
        {
            var source = new GameObject("Sound " + clip.name).AddComponent<AudioSource>();
            source.transform.position = location;
            source.clip = clip;
            source.loop = loop;
            source.volume = SfxVolume;
            source.Play();
            return source;
        }
    }

    public class BackgroundMusic : MonoBehaviour
    {
        public AudioClip SoundClip;

        protected AudioSource _source;

        public virtual void Start()
        {
            _source = gameObject.AddComponent<AudioSource>();
            _source.clip = SoundClip;
            _source.loop = true;
            _source.Play();
        }
    }

    public class StartScreen : MonoBehaviour
    {
        /// <summary>The race that runs behind the start screen.</summary>
        public GameObject BackgroundGame;

        protected void RemoveBackgroundGame() => Destroy(BackgroundGame);
    }

    public static class LoadingSceneManager
    {
        public static void LoadScene(string sceneToLoad) => SceneManager.LoadScene(sceneToLoad);
    }
}
