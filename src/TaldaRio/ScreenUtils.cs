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
    }
}
