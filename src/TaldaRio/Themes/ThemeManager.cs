namespace TaldaRio
{
    /// <summary>
    /// The theme the game is dressed in ("default", or a seasonal one); the admin menu can override it.
    /// </summary>
    public class ThemeManager : Singleton<ThemeManager, SingletonNoFeatures>
    {
        public enum PredefinedThemes
        {
            Default,
            Christmas,
            Halloween,
        }

        public string CurrentTheme { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();
            CurrentTheme = AdminGameMenu.GetThemeOverride(GetThemeName(PredefinedThemes.Default));
        }

        public static string GetThemeName(PredefinedThemes theme)
        {
            return theme.ToString().ToLowerInvariant();
        }

        public void UpdateTheme(string theme)
        {
            CurrentTheme = theme;
        }
    }
}
