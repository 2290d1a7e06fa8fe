using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class ComponentExt
    {
        public static void SetActive(this Component component, bool active)
        {
            component.gameObject.SetActive(active);
        }

        // The direct children, in order
        public static IEnumerable<Transform> Children(this Transform transform)
        {
            for (int i = 0; i < transform.childCount; i++)
                yield return transform.GetChild(i);
        }

        // The sorting layer and order of the object's renderer (the default ones when it has none)
        public static string GetSortingLayer(this Component component)
        {
            Renderer renderer = component.GetComponent<Renderer>();
            return renderer != null ? renderer.sortingLayerName : "Default";
        }

        public static string GetSortingLayer(this GameObject obj)
        {
            return obj.transform.GetSortingLayer();
        }

        // Shows or hides the component's renderer (the object keeps running)
        public static void SetVisible(this Component component, bool visible)
        {
            Renderer renderer = component.GetComponent<Renderer>();
            if (renderer != null)
                renderer.enabled = visible;
        }

        public static int GetSortingOrder(this Component component)
        {
            Renderer renderer = component.GetComponent<Renderer>();
            return renderer != null ? renderer.sortingOrder : 0;
        }
    }
}
