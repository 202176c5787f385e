namespace HardCrash.Boost
{
    using System.Collections;
    using UnityEngine;

    public enum BoostType
    {
        Instant,
        Usable
    }

    public enum BoostVariant
    {
        Acceleration,
        Bomb,
        Rocket
    }

    /// <summary>
    /// A picked-up boost: Instant ones are used at once, Usable ones are held until the player uses them.
    /// </summary>
    public interface IBoost
    {
        BoostType Type { get; }
        BoostVariant Variant { get; }
        Sprite BoostSprite { get; }

        IEnumerator UseBoost(GameObject player);
    }

    public interface IBoostsSpawnOnUse
    {
        void SpawnUseBomb(Vector3 position);
        void SpawnUseRocket(Vector3 position, Quaternion rotation);
    }

    public interface IBoostsSpawner : IBoostsSpawnOnUse
    {
        void SpawnBomb(Vector3 position, BoostSpawner boostSpawner);
        void SpawnRocket(Vector3 position, BoostSpawner boostSpawner);
        void SpawnAcceleration(Vector3 position, BoostSpawner boostSpawner);
        void SpawnMeteor(Vector3 position);
    }
}
