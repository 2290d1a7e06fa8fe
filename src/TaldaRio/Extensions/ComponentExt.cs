/*
 * Small helpers on components and transforms.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class ComponentExt
    {
        public static void SetActive(this Component component, bool active)
        {
            // Acts on the whole GameObject, so its other components and its children go too.
            component.gameObject.SetActive(active);
        }

        // The direct children, in order
        public static IEnumerable<Transform> Children(this Transform transform)
        {
            // childCount is read again at each step, so changing the children while iterating
            // shifts what is returned.
            for (int i = 0; i < transform.childCount; i++)
                yield return transform.GetChild(i);
        }

        // Shows or hides the component's renderer (the object keeps running)
        public static void SetVisible(this Component component, bool visible)
        {
            // Only the renderer on this object is changed; children keep theirs, and without one
            // nothing happens.
            Renderer renderer = component.GetComponent<Renderer>();
            if (renderer != null)
                renderer.enabled = visible;
        }
    }
}
