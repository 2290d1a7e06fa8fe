using UnityEngine;

namespace TaldaRio
{
    public static class ScreenUtils
    {
        // The size class of the static resources for this screen (the CDN keeps each image per class);
        // the player has one screen size, the base class
        public static string CurrentScreenStaticResourcesPlatform()
        {
            return "1x";
        }

        // The tk2d platform (sprite collection size) for this screen: 2x from 640 pixels high on
        public static string CurrentScreenTk2dPlatform()
        {
            return Screen.height >= 640 ? "2x" : "1x";
        }

        // The distances in pixels from the screen's left, top, right and bottom edges to the box's sprite, as the camera shows it
        public static Vector4 GetScreenMarginsFromBox(Transform box, Camera cam)
        {
            Bounds bounds = box.GetComponent<tk2dBaseSprite>().GetBounds();
            Vector3 min = cam.WorldToScreenPoint(box.position + bounds.min);
            Vector3 max = cam.WorldToScreenPoint(box.position + bounds.max);
            return new Vector4(min.x, Screen.height - max.y, Screen.width - max.x, min.y);
        }

        // The player's screen is a wide phone screen: neither a 4:3 screen nor a tablet
        public static bool IsSquareDevice()
        {
            return false;
        }

        public static bool IsTabletDevice()
        {
            return false;
        }
    }
}
