namespace GameHost
{
    // The scene's world and managers: [GameManager], the game modes, the maps, the camera and the managers.
    public static class World
    {
        public static void Build(GameAssets assets)
        {
        }
    }
}
