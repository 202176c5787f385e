// A plain stand-in for the Unity engine: cameras, shaders, materials, renderers, sprites and layers.
// Nothing is drawn; the values are kept.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) => this.shader = shader;

        public Material(Material source) : this(source.shader) => name = source.name;

        public Shader shader { get; set; }
    }

    public class MeshRenderer : Component
    {
        Material[] current = new Material[0];
        [NonSerialized] Material[] copies;

        public Material[] sharedMaterials
        {
            get => current.ToArray();
            set => current = value.ToArray();
        }

        /// <summary>The renderer's own copies of its materials, made on first use, as Unity does.</summary>
        public Material[] materials
        {
            get
            {
                if (copies == null || !current.SequenceEqual(copies))
                {
                    current = copies = current.Select(m => new Material(m)).ToArray();
                }
                return copies;
            }
        }
    }

    public class Sprite : Object
    {
    }

    public struct LayerMask
    {
        /// <summary>The layer names of the project settings, set by the host.</summary>
        public static readonly string[] layerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }.Concat(new string[26]).ToArray();

        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);
    }
}
