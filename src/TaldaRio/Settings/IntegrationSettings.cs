namespace TaldaRio
{
    /// <summary>
    /// Switches for the outside integrations, kept in the player preferences (all on unless switched off).
    /// </summary>
    public static class IntegrationSettings
    {
        const string PREF_KEY = "integrations.{0}";

        public enum IntegrationType
        {
            Facebook,
            DeltaDNA,
            VidCoin,
        }

        public static bool IsEnabled(IntegrationType integration)
        {
            return Prefs.Get<int>(string.Format(PREF_KEY, integration), 1) == 1;
        }

        public static void SetEnabled(IntegrationType integration, bool enabled)
        {
            Prefs.Set(string.Format(PREF_KEY, integration), enabled ? 1 : 0);
        }
    }
}
