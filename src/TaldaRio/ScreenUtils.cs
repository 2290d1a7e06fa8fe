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
