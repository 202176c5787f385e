namespace HardCrash
{
    using UnityEngine;

    /// <summary>
    /// The game's log, onto Unity's console.
    /// </summary>
    public static class Logger
    {
        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }
}
