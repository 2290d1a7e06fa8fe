namespace TaldaRio
{
    public class PrefsAdminMenu : AdminMenuCategory<PrefsAdminMenu>
    {
        public const string MENU_TITLE = "Prefs";
        public const string MENU_PREFAB = "AdminMenu/Menus/PrefsAdminMenu";

        public static AdminMenu.Category CreateCategory()
        {
            AdminMenu.Category category = new AdminMenu.Category();
            category.AdminOnly = true;
            category.Title = MENU_TITLE;
            category.PrefabResource = MENU_PREFAB;
            return category;
        }
    }
}
