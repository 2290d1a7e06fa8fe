namespace TaldaRio
{
    public enum CommonLogCategories
    {
        Core,
        UI,
        Connection,
        GlobalProperties,
        Auth,
        AuthSecret,
        Facebook,
        FacebookAuth,
        FacebookDeepLink,
        DownloadController
    }
}
