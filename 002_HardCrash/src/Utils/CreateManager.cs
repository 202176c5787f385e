/*
 * Singleton that instantiates prefabs on request. If an online lobby existed when Awake ran, it
 * also registers each new object with NetworkServer.Spawn.
 */
namespace HardCrash.Utils
{
    using HardCrash.Boost;
    using MoreMountains.HighroadEngine;
    using MoreMountains.Tools;
    using UnityEngine;
    using UnityEngine.Networking;

    public class CreateManager : Singleton<CreateManager>
    {
        protected bool isNet;
        protected CreateManagerNet createManagerNet;

        protected override void Awake()
        {
            // A later instance destroys its own GameObject, so the first CreateManager stays the
            // only one.
            if (_instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                base.Awake();

                // isNet is decided once here, so a lobby that appears later does not switch this
                // manager to network spawning.
                isNet = OnlineLobbyManager.Instance != null;
                createManagerNet = GetComponent<CreateManagerNet>();
            }
        }

        public void CreatePrefabBoost(GameObject prefab, Vector3 position, Quaternion rotation, IBoost boost)
        {
            var created = Instantiate(prefab, position, rotation);
            if (isNet)
            {
                NetworkServer.Spawn(created);
            }
        }
    }
}
