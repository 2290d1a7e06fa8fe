using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class ComponentExt
    {
        public static void SetActive(this Component component, bool active)
        {
            component.gameObject.SetActive(active);
        }

        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            T existing = component.GetComponent<T>();
            return existing != null ? existing : component.gameObject.AddComponent<T>();
        }
    }
}
