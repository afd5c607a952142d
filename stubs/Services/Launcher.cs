/*
 * Runs the whole program against the services stand-in: starts the stand-in, fills its State from
 * the catalogue file given (JSON with State's fields), joins it in, then runs VideojeetApp.exe,
 * which lies beside this launcher, in the same process.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Services
{
    public static class Launcher
    {
        [STAThread]
        public static int Main(string[] args)
        {
            StandIn standIn = new StandIn();
            if (args.Length > 0)
                JsonConvert.PopulateObject(File.ReadAllText(args[0]), standIn.State);
            standIn.Register();
            Console.WriteLine("Services stand-in at " + standIn.BaseUrl + "; WordPress blogs at " + standIn.BaseUrl + "wordpress/<Id>");
            return AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VideojeetApp.exe"));
        }
    }
}
