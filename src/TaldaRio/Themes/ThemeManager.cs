namespace TaldaRio
{
    /// <summary>
    /// The theme the game is dressed in ("default" unless the admin menu overrides it).
    /// </summary>
    public class ThemeManager : Singleton<ThemeManager, SingletonNoFeatures>
    {
        public enum PredefinedThemes
        {
            Default,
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
