/*
 * Log category names; PSLog matches them by their ToString name and starts with AuthSecret
 * suppressed.
 */
namespace TaldaRio
{
    public enum CommonLogCategories
    {
        Core,
        Connection,
        GlobalProperties,
        Auth,
        AuthSecret,
        Facebook,
        FacebookAuth,
        FacebookDeepLink,
        UI,
        DownloadController
    }
}
