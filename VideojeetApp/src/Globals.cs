/*
 * Holds app-wide constants and static helpers. The path helpers join the executable's folder with
 * SCREEN_PATH and a file name by concatenation, so SCREEN_PATH supplies both separators.
 */
using System.Windows.Forms;
using System.IO;
using VideoJeeter;

namespace VideojeetApp
{
	class Globals
	{
		public const string SCREEN_PATH = @"\screens\";
		public const string APP_UPDATER = "AppUpdater.exe";
		public const string ERROR_REPORTER = "ErrorReporter.exe";
		public const string COMPANY_NAME = "valtevia";
		public const string APP_NAME = "Video Jeet";
		/// <summary>
		/// Null until StartAutoTasks runs; each call replaces the previous reference.
		/// </summary>
		public static Supervisor Taskchief;

		public static void StartAutoTasks ()
		{
			Taskchief = new Supervisor ();
			Taskchief.Start ();
		}

		public static string GetScreenFileText (string filename)
		{
			// Throws if the file is missing.
			return File.ReadAllText (Path.GetDirectoryName (Application.ExecutablePath) + SCREEN_PATH + filename);	//Get file text
		}

		public static string GetFilePath (string filename)
		{
			return Path.GetDirectoryName (Application.ExecutablePath) + SCREEN_PATH + filename;
		}

		public static string GetAppPath ()
		{
			return Path.GetDirectoryName (Application.ExecutablePath);
		}
	}
}
