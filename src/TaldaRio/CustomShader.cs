using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// The shader settings of an object's renderer, given by a preset.
    /// </summary>
    public class CustomShader : MonoBehaviour
    {
        public ShaderPreset Preset;

        public void SetPreset(ShaderPreset preset)
        {
            Preset = preset;
        }
    }
}
