/*
 * Applies car-to-car collision impulses under server control. Only the server copy keeps its
 * rigidbody reference. When its car hits an object tagged Player, it damps its own speed and, for
 * each contact point, pushes the other car. If this side holds authority over that car, the push
 * is applied directly; otherwise it is sent as a TargetRpc to the connection that owns the car.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace HardCrash {

public class VehicleCollisionNet : NetworkBehaviour {
	protected Rigidbody rigidbody;

	public virtual void Start() {
		// On clients, rigidbody is never assigned. Unity still delivers collision messages to
		// disabled components, so the rigidbody check in OnCollisionEnter is what keeps clients
		// from acting.
		if (!isServer) {
			Logger.Log("Enabled false");
			enabled = false;
			return;
		}
		rigidbody = GetComponent<Rigidbody>();
	}
    
	public virtual void OnCollisionEnter(Collision collision) {
		Logger.Log("Collision");
		if (rigidbody && (collision.transform.tag == "Player")) {
			// Above speed 5, the server car keeps 80% of its velocity, so 10 becomes 8 before the
			// impulse is computed from it.
			if (rigidbody.velocity.magnitude > 5f) {
				rigidbody.velocity *= 0.8f;
			}
			foreach (ContactPoint contact in collision.contacts) {
				if (collision.gameObject.GetComponent<NetworkIdentity>().hasAuthority) {
					// The impulse is this car's momentum (velocity times mass) scaled by
					// COLLISION_CARS_FACTOR and split evenly over the contacts, so with 2 contacts
					// each gets half, applied at its own contact point.
					PlayerCollision(collision.gameObject, rigidbody.velocity * rigidbody.mass * VehicleController.COLLISION_CARS_FACTOR / collision.contacts.Length, contact.point);
				} else {
					// clientAuthorityOwner is the connection that holds authority over the other
					// car, so PlayerCollision runs only on that client.
					CallTargetCollision(collision.gameObject.GetComponent<NetworkIdentity>().clientAuthorityOwner, collision.gameObject, rigidbody.velocity * rigidbody.mass * VehicleController.COLLISION_CARS_FACTOR / collision.contacts.Length, contact.point);
				}
			}
		}
	}

	[TargetRpc]
	protected virtual void TargetCollision(NetworkConnection target, GameObject player, Vector3 power, Vector3 position) {
		PlayerCollision(player, power, position);
	}

	protected virtual void PlayerCollision(GameObject player, Vector3 power, Vector3 position) {
		player.GetComponent<Rigidbody>().AddForceAtPosition(power, position, ForceMode.Impulse);
	}
	
	static int kTargetRpcTargetCollision;
                
	/// <summary>
	/// On the receiving client, reads player, power and position in the order CallTargetCollision
	/// writes them, and passes ClientScene.readyConnection as the target.
	/// </summary>
	protected static void InvokeRpcTargetCollision(NetworkBehaviour obj, NetworkReader reader) {
		if (!NetworkClient.active) {
			Debug.LogError("TargetRPC TargetCollision called on server.");
			return;
		}
		((VehicleCollisionNet)obj).TargetCollision(ClientScene.readyConnection, reader.ReadGameObject(), reader.ReadVector3(), reader.ReadVector3());
	}

	public void CallTargetCollision(NetworkConnection target, GameObject player, Vector3 power, Vector3 position) {
		if (!NetworkServer.active) {
			Debug.LogError("TargetRPC Function TargetCollision called on client.");
			return;
		}
		// The message holds two shorts, the packed RPC id, this object's netId, then the
		// arguments, and is sent to target on channel 0.
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write((short)2);
		writer.WritePackedUInt32((uint)kTargetRpcTargetCollision);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.Write(player);
		writer.Write(power);
		writer.Write(position);
		SendTargetRPCInternal(target, writer, 0, "TargetCollision");
	}
                
	/// <summary>
	/// Registers the TargetRpc handler under kTargetRpcTargetCollision and the behaviour with
	/// NetworkCRC before the type is first used.
	/// </summary>
	static VehicleCollisionNet() {
		kTargetRpcTargetCollision = -2031193096;
		NetworkBehaviour.RegisterRpcDelegate(typeof(VehicleCollisionNet), kTargetRpcTargetCollision, new NetworkBehaviour.CmdDelegate(InvokeRpcTargetCollision));
		NetworkCRC.RegisterBehaviour("VehicleCollisionNet", 0);
	}

	public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
		return false;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState) {
	}
}
}
