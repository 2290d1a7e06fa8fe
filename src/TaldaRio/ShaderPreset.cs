using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// A saved set of shader settings that a CustomShader applies.
    /// </summary>
    public class ShaderPreset : ScriptableObject
    {
    }
}
