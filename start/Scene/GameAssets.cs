using Purchases;

namespace GameHost
{
    // The game's assets: prefabs (fighters, weapons, projectiles, fruits, birds), the game data asset
    // GameItemsDataBase and the sound clips, registered for Resources.Load under their paths.
    public sealed class GameAssets
    {
        public GameItemsDatabase Data;

        public static GameAssets Build()
        {
            var assets = new GameAssets();
            return assets;
        }
    }
}
