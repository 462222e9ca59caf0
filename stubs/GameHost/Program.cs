// Stand-in for the game and the player's devices: reads the player's commands from standard input,
// one a line, hands them to the script hook's driver and prints what the game shows.
using System;
using System.IO;
using System.Reflection;
using GTA;

namespace GameHost
{
    public static class Program
    {
        public static void Main()
        {
            // As in the game, the scripts' relative save paths start from the program's folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var driver = new GameDriver(Assembly.Load("Scripts"), Console.WriteLine);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!driver.Execute(line)) return;
            }
            driver.Execute("quit");
        }
    }
}
