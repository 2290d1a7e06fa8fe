/*
 * Describes the Prefs page of the admin menu and its prefab, with AdminOnly true.
 */
namespace TaldaRio
{
    public class PrefsAdminMenu : AdminMenuCategory<PrefsAdminMenu>
    {
        public static AdminMenu.Category CreateCategory()
        {
            return new AdminMenu.Category { Title = "Prefs", PrefabResource = "AdminMenu/Menus/PrefsAdminMenu", AdminOnly = true };
        }
    }
}
