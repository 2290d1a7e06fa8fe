using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class ComponentExt
    {
        public static void SetActive(this Component component, bool active)
        {
            component.gameObject.SetActive(active);
        }

        // Shows or hides the renderers of the object and its children (it keeps running)
        public static void SetVisible(this Component component, bool visible)
        {
            foreach (Renderer renderer in component.GetComponentsInChildren<Renderer>())
                renderer.enabled = visible;
        }
    }
}
