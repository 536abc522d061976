using Scripts.UI.Menu;

namespace GameHost
{
    // The screens around a match, on the menu canvas: versus, health bars, messages, died panel, timers, the aim
    // indicator; and the rewards: daily reward, chest panels, the chest roulette, achievements.
    public static class GameScreens
    {
        public static void Build(GameAssets assets, MenuController menu)
        {
        }
    }
}
