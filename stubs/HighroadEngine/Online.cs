// A plain stand-in for the racing kit, written from this game's calls: the online lobby and race
// on UNet.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace MoreMountains.HighroadEngine
{
    public class OnlineLobbyManager : NetworkLobbyManager
    {
        public static OnlineLobbyManager Instance => FindObjectOfType<OnlineLobbyManager>();

        /// <summary>The lobby's own frame work is its UI, which the stand-in does not draw.</summary>
        public virtual void Update()
        {
        }
    }

    public class OnlineLobbyPlayer : NetworkLobbyPlayer
    {
        public int Position;

        /// <summary>Labels the lobby player by its position.</summary>
        public virtual void InitUI() => name = "Player " + (Position + 1);
    }

    /// <summary>Hands the race its list of players; the server starts the race and gives the cars control.</summary>
    public class NetworkRaceManager : NetworkBehaviour
    {
        public RaceManager RaceManager => GetComponent<RaceManager>();

        protected virtual void Start()
        {
            RaceManager.OnUpdatePlayersList = UpdatePlayersList;
            if (isServer)
            {
                RaceManager.StartRace();
                EnableControlForPlayers();
            }
        }

        public virtual void EnableControlForPlayers() => UpdatePlayersList().ForEach(p => p.GetComponent<NetworkVehicleController>().CallRpcEnableControl());

        public virtual void DisableControlForPlayers() => UpdatePlayersList().ForEach(p => p.GetComponent<NetworkVehicleController>().CallRpcDisableControl());

        protected virtual List<BaseController> UpdatePlayersList() => FindObjectsOfType<BaseController>().ToList();
    }

    public abstract class NetworkVehicleController : NetworkBehaviour
    {
        public string PlayerName;
        /// <summary>The owner's steering and gas, kept on the server by the command and synced to every copy.</summary>
        public float SteerValue;
        public float GasPedalValue;

        protected bool _initialized;
        protected BaseController _controller;
        protected NetworkRaceManager _networkRaceManager;

        protected virtual void Awake() => _controller = GetComponent<BaseController>();

        public abstract void Update();

        public abstract void EnableControls();

        public abstract void DisableControls();

        /// <summary>The command, run by the server: in this one process it is at hand.</summary>
        public void CallCmdUpdateSteerAndGasPedalValues(float steer, float gasPedal)
        {
            SteerValue = steer;
            GasPedalValue = gasPedal;
        }

        /// <summary>The RPC, sent by the server to every client: in this one process, to this copy.</summary>
        public void CallRpcEnableControl()
        {
            if (NetworkServer.active)
            {
                EnableControls();
            }
        }

        public void CallRpcDisableControl()
        {
            if (NetworkServer.active)
            {
                DisableControls();
            }
        }
    }
}
