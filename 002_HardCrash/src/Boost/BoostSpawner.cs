namespace HardCrash.Boost
{
    using UnityEngine;

    /// <summary>
    /// A pick-up point on the track: it spawns its variant's pick-up at start, and a new one when a
    /// player is done with its linked object and the last one is gone.
    /// </summary>
    public class BoostSpawner : MonoBehaviour
    {
        [SerializeField]
        protected BoostVariant variant;

        public GameObject Boost { get; set; }

        protected virtual void Start()
        {
            Spawn();
        }

        public virtual void PlayerDoneLinkedObject()
        {
            if (Boost == null)
            {
                Spawn();
            }
        }

        protected virtual void Spawn()
        {
            switch (variant)
            {
                case BoostVariant.Acceleration:
                    BoostsSpawner.Instance.SpawnAcceleration(transform.position, this);
                    break;
                case BoostVariant.Bomb:
                    BoostsSpawner.Instance.SpawnBomb(transform.position, this);
                    break;
                case BoostVariant.Rocket:
                    BoostsSpawner.Instance.SpawnRocket(transform.position, this);
                    break;
            }
        }
    }
}
