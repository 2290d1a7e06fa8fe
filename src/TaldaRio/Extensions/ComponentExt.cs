using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class ComponentExt
    {
        public static void SetActive(this Component component, bool active)
        {
            component.gameObject.SetActive(active);
        }
    }
}
