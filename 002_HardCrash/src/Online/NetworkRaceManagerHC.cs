/*
 * Server-side overrides for the networked race manager. They walk NetworkServer.connections and
 * each connection's playerControllers, either calling the enable-control or disable-control RPC
 * through NetworkVehicleController or collecting BaseController components into a fresh player
 * list. Each method checks NetworkServer.active itself: when it is false it logs a warning and
 * does nothing, and UpdatePlayersList returns null. The serialization overrides only delegate to
 * the base class.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using MoreMountains.HighroadEngine;

namespace HardCrash.Online
{
    public class NetworkRaceManagerHC : NetworkRaceManager
    {
        [Server]
        public override void EnableControlForPlayers()
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function \'System.Void HardCrash.Online.NetworkRaceManagerHC::EnableControlForPlayers()\' called on client");
            }
            else
            {
                // Every player controller on every connection is visited, so a connection with
                // several local players gets each of its vehicles enabled. Null connections and
                // objects without a NetworkVehicleController are skipped.
                foreach (var conn in NetworkServer.connections)
                {
                    if (conn == null)
                    {
                        continue;
                    }
                    foreach (var pc in conn.playerControllers)
                    {
                        var nvc = pc.gameObject.GetComponent<NetworkVehicleController>();
                        if (nvc != null)
                        {
                            nvc.CallRpcEnableControl();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors EnableControlForPlayers: null connections and objects without a
        /// NetworkVehicleController are skipped, and every other local player on each connection
        /// gets the disable RPC.
        /// </summary>
        [Server]
        public override void DisableControlForPlayers()
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function \'System.Void HardCrash.Online.NetworkRaceManagerHC::DisableControlForPlayers()\' called on client");
            }
            else
            {
                foreach (var conn in NetworkServer.connections)
                {
                    if (conn == null)
                    {
                        continue;
                    }
                    foreach (var pc in conn.playerControllers)
                    {
                        var nvc = pc.gameObject.GetComponent<NetworkVehicleController>();
                        if (nvc != null)
                        {
                            nvc.CallRpcDisableControl();
                        }
                    }
                }
            }
        }

        [Server]
        protected override List<BaseController> UpdatePlayersList()
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function \'System.Collections.Generic.List`1<MoreMountains.HighroadEngine.BaseController> HardCrash.Online.NetworkRaceManagerHC::UpdatePlayersList()\' called on client");
                // Callers get null, not an empty list, when this runs on a client.
                return null;
            }
            // A new list is built on each call, ordered by connection and then by controller
            // within each connection.
            List<BaseController> retList = new List<BaseController>();

            foreach (var conn in NetworkServer.connections)
            {
                if (conn != null)
                {
                    foreach (var pc in conn.playerControllers)
                    {
                        // Unlike the enable and disable loops, this one also skips a null
                        // controller or a controller with no game object.
                        if (pc != null && pc.gameObject != null)
                        {
                            BaseController baseController = pc.gameObject.GetComponent<BaseController>();
                            if (baseController != null)
                            {
                                retList.Add(baseController);
                            }
                        }
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Pass-through to the base serialization, so no extra state is synced.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
