using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// The affiliate a preinstalled build ships with (the text resource "PreinstallAffiliate"; none in store builds)
    /// </summary>
    public static class PreinstallTracking
    {
        public static string Affiliate
        {
            get
            {
                TextAsset affiliate = Resources.Load<TextAsset>("PreinstallAffiliate");
                return affiliate != null && !string.IsNullOrEmpty(affiliate.text.Trim()) ? affiliate.text.Trim() : null;
            }
        }
    }
}
