using System;

namespace GameHost
{
    // The host program; it builds the scene and runs the game (see README.md).
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("The game's scene is not built yet.");
            return 0;
        }
    }
}
