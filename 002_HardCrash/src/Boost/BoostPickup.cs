namespace HardCrash.Boost
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// A boost lying on the track. The player that drives into it gets it, and the pick-up goes.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class BoostPickup : MonoBehaviour, IBoost
    {
        [SerializeField]
        protected BoostType type;
        [SerializeField]
        protected BoostVariant variant;
        [SerializeField]
        protected Sprite boostSprite;

        [Header("Acceleration")]
        [SerializeField]
        protected float accelerationTime = 1f;
        [SerializeField]
        protected float acceleration = 20f;

        public BoostType Type { get { return type; } }
        public BoostVariant Variant { get { return variant; } }
        public Sprite BoostSprite { get { return boostSprite; } }

        public virtual void OnTriggerEnter(Collider collider)
        {
            var controller = collider.GetComponent<VehicleController>();
            if (collider.tag == "Player" && controller != null)
            {
                controller.OnTriggerBonus(this);
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// An acceleration pushes the car forward for a moment. Using a bomb or a rocket is the spawn
        /// that the controller makes, so nothing is left to do for them here.
        /// </summary>
        public virtual IEnumerator UseBoost(GameObject player)
        {
            if (variant != BoostVariant.Acceleration)
            {
                yield break;
            }
            var body = player.GetComponent<Rigidbody>();
            for (float time = 0f; time < accelerationTime; time += Time.deltaTime)
            {
                body.AddForce(player.transform.forward * acceleration, ForceMode.Acceleration);
                yield return null;
            }
        }
    }
}
