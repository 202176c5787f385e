// A plain stand-in for the racing kit, written from this game's calls: the singleton base.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class Singleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        /// <summary>The instance that woke last, else the first one in the scene.</summary>
        public static T Instance => _instance ? _instance : (_instance = FindObjectOfType<T>());

        protected virtual void Awake() => _instance = this as T;
    }
}
