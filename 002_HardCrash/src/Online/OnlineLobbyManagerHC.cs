/*
 * Adds a lobby shortcut. After the base per-frame update, releasing Space while a match exists
 * (matchInfo set) calls the base TryToAddPlayer to add another player.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.UI;
using MoreMountains.HighroadEngine;

namespace HardCrash.Online
{
    public class OnlineLobbyManagerHC : OnlineLobbyManager
    {
        public virtual void AddNewPlayer()
        {
            base.TryToAddPlayer();
        }

        public override void Update()
        {
            base.Update();

            if (matchInfo != null && Input.GetKeyUp(KeyCode.Space))
            {
                AddNewPlayer();
            }
        }
    }
}
