/*
 * Swaps a mesh's materials to a transparent mobile shader and back again. Start caches the
 * renderer's shared material array. SetTransparency reads renderer.materials, which in Unity gives
 * this renderer its own material copies, and puts the transparent shader on each copy. SetOpaque
 * destroys those copies and puts the cached shared array back. The isTransparancy flag makes a
 * repeated call in the same state do nothing, and Start must run before either method because it
 * fills renderer and sharedMaterials.
 */
using UnityEngine;

namespace HardCrash.Effects
{
    [RequireComponent(typeof(MeshRenderer))]
    public class ObjectTransparent : MonoBehaviour
    {
        protected static Shader transparentShader;

        protected MeshRenderer renderer;
        protected Material[] sharedMaterials;

        // Protected attributes
        protected bool isTransparancy;

        protected static Shader TransparentShader
        {
            get
            {
                // The shader is looked up once and kept in a static field, so every instance
                // shares it.
                return transparentShader ?? (transparentShader = Shader.Find("Mobile/Transparent"));
            }
        }

        // Protected methods
        protected virtual void Start()
        {
            isTransparancy = false;
            renderer = GetComponent<MeshRenderer>();
            sharedMaterials = renderer.sharedMaterials;
        }

        // Public methods
        public virtual void SetTransparency()
        {
            if (isTransparancy)
            {
                return;
            }

            foreach (var m in renderer.materials)
            {
                m.shader = TransparentShader;
            }

            isTransparancy = true;
        }

        public virtual void SetOpaque()
        {
            if (isTransparancy)
            {
                isTransparancy = false;
                foreach (var m in renderer.sharedMaterials)
                {
                    Destroy(m);
                }
                renderer.sharedMaterials = sharedMaterials;
            }
        }
    }
}
