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
    }
}
