using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// Sorting layers and orders of an object's renderers and of all those under it.
    /// </summary>
    public static class SortingExt
    {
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

        public static int GetSortingOrder(this Component component)
        {
            Renderer renderer = component.GetComponent<Renderer>();
            return renderer != null ? renderer.sortingOrder : 0;
        }

        public static void SetSortingLayerRecursively(this GameObject obj, string layer)
        {
            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
                renderer.sortingLayerName = layer;
        }

        public static void IncSortingOrderRecursively(this GameObject obj, int delta)
        {
            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
                renderer.sortingOrder += delta;
        }

        // The lowest sorting order of the renderers (0 when there are none)
        public static int GetLowestSortingOrderInChildren(this GameObject obj)
        {
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>(true);
            int lowest = renderers.Length > 0 ? int.MaxValue : 0;
            foreach (Renderer renderer in renderers)
                lowest = Mathf.Min(lowest, renderer.sortingOrder);
            return lowest;
        }
    }
}
