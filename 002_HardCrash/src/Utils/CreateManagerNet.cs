/*
 * NetworkBehaviour that logs its network role flags in Start and exposes CmdSend, a Command that
 * logs a message on the server.
 */
namespace HardCrash.Utils
{
    using UnityEngine;
    using UnityEngine.Networking;

    public class CreateManagerNet : NetworkBehaviour
    {

        private void Start()
        {
            Logger.Log("IsLocalPlayer: " + isLocalPlayer);
            Logger.Log("IsAuthority: " + hasAuthority);
            Logger.Log("Has local authority: " + localPlayerAuthority);
            Logger.Log("Client: " + isClient);
        }

        /// <summary>
        /// UNet runs a [Command] on the server when a client calls it, and only from an object that
        /// client has authority over.
        /// </summary>
        [Command]
        public void CmdSend()
        {
            Logger.Log("FROM CLIENT");
        }
    }
}
