/*
 * Stand-in for AppUpdater.exe, the maker's separate updater program, which is not part of this
 * project. It reads the update file that VideojeetApp's Updater wrote (URL, VERSION and PROCID,
 * separated by '|') and reports what it would check, on its output and in appupdater.txt beside
 * the update file. It downloads and replaces nothing.
 */
using System;
using System.IO;
using System.Linq;

namespace AppUpdater
{
    public static class Program
    {
        public static int Main()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "valtevia");
            string updateFile = Path.Combine(folder, "jeetupdate.txt");
            if (!File.Exists(updateFile))
            {
                Console.Error.WriteLine("No update file at " + updateFile);
                return 1;
            }

            var values = File.ReadAllText(updateFile).Split('|').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            string report = "Would check " + values["URL"] + " for a version newer than " + values["VERSION"]
                + ", then close process " + values["PROCID"] + " before updating.";
            Console.WriteLine(report);
            File.WriteAllText(Path.Combine(folder, "appupdater.txt"), report);
            return 0;
        }
    }
}
