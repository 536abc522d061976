using System;

namespace GameHost
{
    // The host program: builds the scene, runs the game and reads one command a line (see README.md).
    public static class Program
    {
        public static int Main(string[] args)
        {
            var game = Game.Start();
            Console.WriteLine(game.StartupScreen);
            Console.WriteLine();
            Console.WriteLine(game.Describe());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                Console.WriteLine(game.Execute(line));
            }
            game.Quit();
            return 0;
        }
    }
}
