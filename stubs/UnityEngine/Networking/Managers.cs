// A plain stand-in for Unity's UNet networking: the network and lobby managers. Matchmaking and the
// relay servers are not rebuilt; matchInfo is what a made match would set.
using System;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public Match.MatchInfo matchInfo;

        /// <summary>Starts the server and the client in this process, joined by the local connection.</summary>
        public void StartHost()
        {
            NetworkServer.active = NetworkClient.active = true;
            ClientScene.readyConnection = new NetworkConnection();
            NetworkServer.connections.Add(ClientScene.readyConnection);
        }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[4];

        /// <summary>Puts a new lobby player into the first free slot, as a player of the local connection.</summary>
        public void TryToAddPlayer()
        {
            int slot = Array.FindIndex(lobbySlots, s => s == null);
            if (!NetworkClient.active || slot < 0)
            {
                return;
            }
            var player = Instantiate(lobbyPlayerPrefab, Vector3.zero, Quaternion.identity);
            player.slot = (byte)slot;
            lobbySlots[slot] = player;
            NetworkServer.AddPlayerForConnection(ClientScene.readyConnection, player.gameObject, (short)ClientScene.localPlayers.Count);
        }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public byte slot { get; set; }
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
    }
}
