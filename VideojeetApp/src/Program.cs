using System;
using System.Windows.Forms;
using VideoJeeter;

namespace VideojeetApp
{
    static class Program
    {
        /// <summary>
        /// Creates or upgrades the database, starts the scheduler, then shows the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            VideoDB.CreateDB();
            Globals.StartAutoTasks();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow());
        }
    }
}
