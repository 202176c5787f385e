// A plain stand-in for the Unity engine: the application, the asset database behind Resources,
// JsonUtility, scenes and the analytics service, which writes its events to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = System.IO.Path.GetTempPath();
        public static string version { get; set; } = "1.0";

        /// <summary>Sends OnApplicationQuit to every running behaviour; the host ends the loop.</summary>
        public static void Quit() => PlayerLoop.SendAll("OnApplicationQuit");
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The host's asset database: what Load finds under the path.</summary>
        public static void Add(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out var asset) ? asset : null;

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    /// <summary>Public and [SerializeField] fields, as JSON written and read by System.Text.Json.</summary>
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(object obj) => obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));

        public static string ToJson(object obj) => JsonSerializer.Serialize(Fields(obj).ToDictionary(f => f.Name, f => f.GetValue(obj)));

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var document = JsonDocument.Parse(json);
            foreach (var field in Fields(objectToOverwrite))
            {
                if (document.RootElement.TryGetProperty(field.Name, out var value))
                {
                    field.SetValue(objectToOverwrite, value.Deserialize(field.FieldType));
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Makes the name the active scene's and destroys the objects of the scene before, but those
        /// kept with DontDestroyOnLoad. The host builds the new scene's objects.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var gameObject in GameObject.all.Where(g => g.transform.parent == null && !g.keptOnLoad).ToList())
            {
                Object.Destroy(gameObject);
            }
            active.name = sceneName;
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>The analytics service's stand-in: each event is written to the log.</summary>
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
            => Debug.Log("Analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}
