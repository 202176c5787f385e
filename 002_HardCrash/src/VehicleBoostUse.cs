/*
 * Forwards bomb and rocket spawn requests to the shared BoostsSpawner instance, passing the given
 * position and rotation unchanged.
 */
using HardCrash.Boost;
using UnityEngine;

namespace HardCrash {

public class VehicleBoostUse : MonoBehaviour, IBoostsSpawnOnUse {
	public void SpawnUseBomb(Vector3 position) {
		BoostsSpawner.Instance.SpawnUseBomb(position);
	}

	public void SpawnUseRocket(Vector3 position, Quaternion rotation) {
		BoostsSpawner.Instance.SpawnUseRocket(position, rotation);
	}
}
}
