/*
 * Switches the direct children of this object between networked and local use. AddNetworkIdentity
 * gives each child that lacks one a NetworkIdentity and a NetworkTransform. The transform syncs
 * rigidbody state when a Rigidbody is present. DeleteNetworkIdentity strips those components off
 * again. In Awake, an object flagged isNet with no online lobby is turned local, and Start then
 * activates its children.
 */
namespace HardCrash.Utils
{
    using MoreMountains.HighroadEngine;
    using UnityEngine;
    using UnityEngine.Networking;

    public class FractureNetObject : MonoBehaviour
    {
        [SerializeField]
        protected bool isNet;

        protected bool activeOnStart;

        public bool IsNet { get { return isNet; } }

        private void Awake()
        {
            activeOnStart = false;

            // Only this case turns children on; in an online game they keep the active state they
            // already have.
            if (OnlineLobbyManager.Instance == null && isNet)
            {
                DeleteNetworkIdentity();
                activeOnStart = true;
            }
        }

        private void Start()
        {
            if (activeOnStart)
            {
                // Only direct children are visited, here and in both conversion loops; deeper
                // descendants are left as they are.
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                }
            }
        }

        public virtual void AddNetworkIdentity()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var obj = transform.GetChild(i).gameObject;

                // Children that already have an identity are skipped, so calling this again adds
                // no duplicate components.
                if (obj.GetComponent<NetworkIdentity>() == null)
                {
                    obj.AddComponent<NetworkIdentity>();
                    var netTransform = obj.AddComponent<NetworkTransform>();

                    netTransform.syncSpin = true;

                    if (obj.GetComponent<Rigidbody>())
                    {
                        netTransform.transformSyncMode = NetworkTransform.TransformSyncMode.SyncRigidbody3D;
                    }
                    else
                    {
                        netTransform.transformSyncMode = NetworkTransform.TransformSyncMode.SyncTransform;
                    }
                }
            }

            isNet = true;
        }

        public virtual void DeleteNetworkIdentity()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var obj = transform.GetChild(i).gameObject;

                if (obj.GetComponent<NetworkIdentity>() != null)
                {
                    // NetworkTransform is a NetworkBehaviour too, so it is removed along with the
                    // others before the identity. Destroy takes effect at the end of the frame,
                    // not immediately.
                    var behaviours = obj.GetComponents<NetworkBehaviour>();
                    for (int j = 0; j < behaviours.Length; j++)
                    {
                        Destroy(behaviours[j]);
                    }
                    Destroy(obj.GetComponent<NetworkIdentity>());
                }
            }

            isNet = false;
        }
    }
}
