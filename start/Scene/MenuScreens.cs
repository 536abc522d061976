using Scripts.UI.Menu;

namespace GameHost
{
    // The menu canvas with MenuController, and the menus: start, main menu, hero roulette, purchase, options,
    // popups, tournament, tutorial.
    public static class MenuScreens
    {
        public static MenuController Build(GameAssets assets)
        {
            var canvas = Make.Object("MenuCanvas");
            return Make.Add<MenuController>(canvas);
        }
    }
}
