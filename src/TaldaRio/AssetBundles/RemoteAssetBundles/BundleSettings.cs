using System;

namespace TaldaRio.AssetBundles.RemoteAssetBundles
{
    /// <summary>
    /// Settings of the remote asset bundles (Resources/BundleSettings.json).
    /// </summary>
    public class BundleSettings : BaseSettings<BundleSettings>
    {
        public BundleSettingsEntry Settings = new BundleSettingsEntry();

        [Serializable]
        public class BundleSettingsEntry
        {
            // Read the bundles from the static CDN instead of the server's static content host.
            public bool UseStaticCDN;
        }
    }
}
