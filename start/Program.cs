using System;
using System.IO;
using UnityEngine;

namespace Start
{
    /// <summary>The game's start: `dotnet run --project start`, then one command a line on standard input.
    /// Settings: DUNK_SAVE_DIR (where saves go), DUNK_OFFLINE=1 (no internet), DUNK_NO_ADS=1 (no ad video),
    /// DUNK_SEED (a fixed random seed).</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host.PersistentDataPath = Environment.GetEnvironmentVariable("DUNK_SAVE_DIR")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DunkMaster");
            Host.InternetReachable = Environment.GetEnvironmentVariable("DUNK_OFFLINE") != "1";
            AdNetwork.Advertisement.VideoAvailable = Environment.GetEnvironmentVariable("DUNK_NO_ADS") != "1";
            int seed;
            if (int.TryParse(Environment.GetEnvironmentVariable("DUNK_SEED"), out seed)) UnityEngine.Random.InitState(seed);

            var game = new Game();
            Console.WriteLine(game.Boot());
            string line;
            while (!game.Quitted && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(game.Do(line));
            }
            game.Quit();
            return 0;
        }
    }
}
