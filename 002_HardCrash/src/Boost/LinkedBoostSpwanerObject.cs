/*
 * Acts as a trigger relay: for every physics step that a collider tagged "Player" stays inside
 * this object's trigger, it calls PlayerDoneLinkedObject on the linked spawner.
 */
namespace HardCrash.Boost
{
    using UnityEngine;

    [RequireComponent(typeof(Collider))]
    public class LinkedBoostSpwanerObject : MonoBehaviour
    {
        [SerializeField]
        protected BoostSpawner spawner;

        public virtual void OnTriggerStay(Collider collider)
        {
            if (collider.tag == "Player")
            {
                spawner.PlayerDoneLinkedObject();
            }
        }
    }
}
