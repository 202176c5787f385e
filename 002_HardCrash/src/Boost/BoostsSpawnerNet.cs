/*
 * Networked version of the boost spawner. Each method is marked [Server]. It instantiates one of
 * the serialized net prefabs at the given position and passes the instance to NetworkServer.Spawn
 * so clients receive a copy. The three pickup spawns also store their instance in the BoostSpawner
 * they are given. The on-use bomb, on-use rocket and meteor spawns keep no reference.
 */
namespace HardCrash.Boost
{
    using UnityEngine;
    using UnityEngine.Networking;

    /// <summary>
    /// When this component is added, Unity also adds a BoostsSpawner to the same GameObject, so the
    /// local spawner is always present next to this one.
    /// </summary>
    [RequireComponent(typeof(BoostsSpawner))]
    public class BoostsSpawnerNet : NetworkBehaviour, IBoostsSpawner
    {
        #region Net Properties

        [Header("Net Acceleration")]
        [SerializeField]
        protected GameObject accelerationPrefabNet;

        [Header("Net Bomb")]
        [SerializeField]
        protected GameObject bombPrefabNet;

        [SerializeField]
        protected GameObject bombOnUsePrefabNet;

        [Header("Net Rocket")]
        [SerializeField]
        protected GameObject rocketPrefabNet;

        [SerializeField]
        protected GameObject rocketOnUsePrefabNet;

        [Header("Net Meteor")]
        [SerializeField]
        protected GameObject meteorPrefabNet;

        #endregion

        #region Methods

        /// <summary>
        /// UNet's [Server] attribute makes the method log a warning and return without running when
        /// the server is not active.
        /// </summary>
        [Server]
        public void SpawnBomb(Vector3 position, BoostSpawner boostSpawner)
        {
            // The assignment inside the call stores the new instance in boostSpawner.Boost and
            // also hands it to NetworkServer.Spawn, so the spawner holds the pickup it placed.
            NetworkServer.Spawn(boostSpawner.Boost = Instantiate(bombPrefabNet, position, Quaternion.identity));
        }

        [Server]
        public void SpawnRocket(Vector3 position, BoostSpawner boostSpawner)
        {
            NetworkServer.Spawn(boostSpawner.Boost = Instantiate(rocketPrefabNet, position, Quaternion.identity));
        }

        [Server]
        public void SpawnAcceleration(Vector3 position, BoostSpawner boostSpawner)
        {
            NetworkServer.Spawn(boostSpawner.Boost = Instantiate(accelerationPrefabNet, position, Quaternion.identity));
        }

        [Server]
        public void SpawnUseBomb(Vector3 position)
        {
            GameObject go = Instantiate(bombOnUsePrefabNet, position, Quaternion.identity);
            NetworkServer.Spawn(go);
        }

        /// <summary>
        /// This is the only spawn that takes a rotation from the caller; every other prefab here
        /// spawns with Quaternion.identity.
        /// </summary>
        [Server]
        public void SpawnUseRocket(Vector3 position, Quaternion rotation)
        {
            GameObject go = Instantiate(rocketOnUsePrefabNet, position, rotation);
            NetworkServer.Spawn(go);
        }

        [Server]
        public void SpawnMeteor(Vector3 position)
        {
            GameObject go = Instantiate(meteorPrefabNet, position, Quaternion.identity);
            NetworkServer.Spawn(go);
        }

        #endregion

    }
}
