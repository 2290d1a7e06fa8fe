using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// A saved set of shader settings that a CustomShader applies.
    /// </summary>
    public class ShaderPreset : ScriptableObject
    {
        // The preset saved at that resource path, or null
        public static ShaderPreset LoadOrNull(string path)
        {
            return Resources.Load<ShaderPreset>(path);
        }
    }
}
