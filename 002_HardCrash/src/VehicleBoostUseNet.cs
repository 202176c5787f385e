/*
 * Routes boost spawn requests from a vehicle to the server. SpawnUseBomb and SpawnUseRocket
 * implement IBoostsSpawnOnUse by calling the matching CallCmd method. That method runs the command
 * directly when this instance is also the server, and otherwise serializes the arguments into a
 * command message. On the server, the registered Invoke delegates read the arguments back and run
 * the Cmd methods, which pass the request to BoostsSpawner.Instance.
 */
using HardCrash.Boost;
using UnityEngine;
using UnityEngine.Networking;

namespace HardCrash {

public class VehicleBoostUseNet : NetworkBehaviour, IBoostsSpawnOnUse {
	public void SpawnUseBomb(Vector3 position) {
		CallCmdSpawnUseBomb(position);
	}

	public void SpawnUseRocket(Vector3 position, Quaternion rotation) {
		CallCmdSpawnUseRocket(position, rotation);
	}

	[Command]
	public void CmdSpawnUseBomb(Vector3 position) {
		BoostsSpawner.Instance.SpawnUseBomb(position);
	}

	[Command]
	public void CmdSpawnUseRocket(Vector3 position, Quaternion rotation) {
		BoostsSpawner.Instance.SpawnUseRocket(position, rotation);
	}

	/// <summary>
	/// These command ids are used both when outgoing messages are written and when the static
	/// constructor registers the handlers, so the two uses must match.
	/// </summary>
	static int kCmdCmdSpawnUseRocket;
                
	static int kCmdCmdSpawnUseBomb;
                
	protected static void InvokeCmdCmdSpawnUseBomb(NetworkBehaviour obj, NetworkReader reader) {
		if (!NetworkServer.active) {
			Debug.LogError("Command CmdSpawnUseBomb called on client.");
			return;
		}
		((VehicleBoostUseNet)obj).CmdSpawnUseBomb(reader.ReadVector3());
	}

	/// <summary>
	/// Reads position and then rotation, the order in which CallCmdSpawnUseRocket writes them;
	/// changing either side alone would misread the message.
	/// </summary>
	protected static void InvokeCmdCmdSpawnUseRocket(NetworkBehaviour obj, NetworkReader reader) {
		if (!NetworkServer.active) {
			Debug.LogError("Command CmdSpawnUseRocket called on client.");
			return;
		}
		((VehicleBoostUseNet)obj).CmdSpawnUseRocket(reader.ReadVector3(), reader.ReadQuaternion());
	}

	public void CallCmdSpawnUseBomb(Vector3 position) {
		if (!NetworkClient.active) {
			Debug.LogError("Command function CmdSpawnUseBomb called on server.");
			return;
		}
		// A host is both client and server, so it runs the command locally instead of sending a
		// message to itself.
		if (isServer) {
			CmdSpawnUseBomb(position);
			return;
		}
		// The message holds two shorts, the packed command id, this object's netId, then the
		// arguments; SendCommandInternal sends it on channel 0.
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write((short)5);
		writer.WritePackedUInt32((uint)kCmdCmdSpawnUseBomb);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.Write(position);
		SendCommandInternal(writer, 0, "CmdSpawnUseBomb");
	}

	public void CallCmdSpawnUseRocket(Vector3 position, Quaternion rotation) {
		if (!NetworkClient.active) {
			Debug.LogError("Command function CmdSpawnUseRocket called on server.");
			return;
		}
		if (isServer) {
			CmdSpawnUseRocket(position, rotation);
			return;
		}
		// Same layout as the bomb command, with the rotation written after the position.
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write((short)5);
		writer.WritePackedUInt32((uint)kCmdCmdSpawnUseRocket);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.Write(position);
		writer.Write(rotation);
		SendCommandInternal(writer, 0, "CmdSpawnUseRocket");
	}
                
	/// <summary>
	/// Runs once before the type is first used: it registers both command handlers under their ids
	/// with NetworkBehaviour and registers the behaviour with NetworkCRC.
	/// </summary>
	static VehicleBoostUseNet() {
		kCmdCmdSpawnUseBomb = 1928018715;
		NetworkBehaviour.RegisterCommandDelegate(typeof(VehicleBoostUseNet), kCmdCmdSpawnUseBomb, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSpawnUseBomb));
		kCmdCmdSpawnUseRocket = -2142106355;
		NetworkBehaviour.RegisterCommandDelegate(typeof(VehicleBoostUseNet), kCmdCmdSpawnUseRocket, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSpawnUseRocket));
		NetworkCRC.RegisterBehaviour("VehicleBoostUseNet", 0);
	}

	/// <summary>
	/// The class has no synced state: OnSerialize always reports that nothing was written, and
	/// OnDeserialize reads nothing.
	/// </summary>
	public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
		return false;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState) {
	}
}
}
