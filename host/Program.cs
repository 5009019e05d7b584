/*
 * Runs the game without an editor. It takes the save folder from the first argument, else from
 * MONSTERSARENA_DATA, else a MonstersArena folder under local application data, and creates that
 * folder. It then starts Game and drives it either once by a given span or frame by frame until
 * Ctrl+C. Finally it prints the game time, the active scene and, when a page controller exists,
 * its current page.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Host
{
    /// <summary>
    /// The game's start: `dotnet run --project host [save-folder] [seconds]`.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // An empty first argument falls through to the defaults below, just as an unset
            // variable does.
            string folder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("MONSTERSARENA_DATA");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MonstersArena");
            Directory.CreateDirectory(folder);
            Console.WriteLine("Monsters Arena: save folder " + Path.GetFullPath(folder));

            bool stopped = false;
            // Setting e.Cancel keeps the process alive, so the frame loop ends normally and the
            // summary below still prints.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped = true; };

            Game.Start(folder);
            // A second argument is parsed with invariant culture, so "2.5" means two and a half
            // seconds on any locale, and is handed to Game.Run in one call.
            if (args.Length > 1)
                Game.Run(float.Parse(args[1], CultureInfo.InvariantCulture));
            else
                while (!stopped)
                {
                    Game.Run(Game.FrameTime);
                    // The cast truncates: a FrameTime of 0.02 would sleep 20 ms between steps.
                    Thread.Sleep((int)(Game.FrameTime * 1000));
                }

            string page = ms_PageController.self != null ? ms_PageController.self.currentPage.pageName : string.Empty;
            Console.WriteLine("Monsters Arena: stopped after " + UnityEngine.Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s of game time, in scene "
                + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + (page.Length > 0 ? " on page " + page : string.Empty));
        }
    }
}
