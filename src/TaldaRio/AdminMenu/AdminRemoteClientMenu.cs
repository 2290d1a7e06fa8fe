namespace TaldaRio
{
    public class AdminRemoteClientMenu : AdminMenuCategory<AdminRemoteClientMenu>
    {
        public const string MENU_TITLE = "Remote Client";
        public const string MENU_PREFAB = "AdminMenu/Menus/AdminRemoteClientMenu";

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
