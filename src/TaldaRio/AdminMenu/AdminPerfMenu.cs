/*
 * Describes the Performance page of the admin menu and its prefab, with AdminOnly false.
 */
namespace TaldaRio
{
    public class AdminPerfMenu : AdminMenuCategory<AdminPerfMenu>
    {
        public static AdminMenu.Category CreateCategory()
        {
            return new AdminMenu.Category { Title = "Performance", PrefabResource = "AdminMenu/Menus/AdminPerfMenu", AdminOnly = false };
        }
    }
}
