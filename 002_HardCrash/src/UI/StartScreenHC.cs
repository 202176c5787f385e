/*
 * Start screen with a settings handler. On click it removes the background game and then loads the
 * scene named in hardCrashSettings through LoadingSceneManager.
 */
namespace HardCrash.UI
{
    using MoreMountains.HighroadEngine;
    using UnityEngine;

    public class StartScreenHC : StartScreen
    {
        [Header("HardCrash settings")]
        [SerializeField]
        protected string hardCrashSettings;

        public virtual void OnSettingsClick()
        {
            this.RemoveBackgroundGame();
            LoadingSceneManager.LoadScene(hardCrashSettings);
        }
    }
}
