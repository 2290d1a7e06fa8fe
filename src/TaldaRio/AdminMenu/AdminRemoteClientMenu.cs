/*
 * Describes the Remote Client page of the admin menu and its prefab, with AdminOnly true.
 */
namespace TaldaRio
{
    public class AdminRemoteClientMenu : AdminMenuCategory<AdminRemoteClientMenu>
    {
        public static AdminMenu.Category CreateCategory()
        {
            return new AdminMenu.Category { Title = "Remote Client", PrefabResource = "AdminMenu/Menus/AdminRemoteClientMenu", AdminOnly = true };
        }
    }
}
