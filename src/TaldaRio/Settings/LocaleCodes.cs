namespace TaldaRio
{
    public static class LocaleCodes
    {
        /// <summary>The locale cultures (language_COUNTRY) the game knows.</summary>
        public static string[] LocaleCultures =
        {
            "ca_ES", "de_DE", "en_GB", "en_US", "es_AR", "es_CL", "es_CO", "es_ES", "es_MX",
            "eu_ES", "fr_FR", "gl_ES", "it_IT", "pt_BR", "pt_PT",
        };

        /// <summary>The locale code that localized images exist for: the given one, or the fallback one.</summary>
        public static string ValidateLocaleImage(string localeCode)
        {
            return ProjectSettings.GetInstance().GameSettings.LocalizationSettings.ValidateLocaleCode(localeCode);
        }
    }
}
