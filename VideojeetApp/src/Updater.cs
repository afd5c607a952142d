using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace VideojeetApp
{
	public class Updater
	{
		private const string UPDATE_FILE = @"jeetupdate.txt";
		private string procid = Process.GetCurrentProcess().Id.ToString();
		private const string URL = "http://valtevia.com/appcasts/videojeet.xml";
		private const string VERSION = "2.1";

		public Updater (string appPath)
		{
			AppPath = appPath;
		}

		public string AppPath { get; set; }

		public void CheckUpdate ()
		{
			var startInfo = new ProcessStartInfo ();
			startInfo.FileName = Path.Combine (AppPath, Globals.APP_UPDATER);		//Fetch the link and currentVersion by reading the file, so the auto updater can proceed with updating files
			CreateUpdateFile ();							//Create text file for file updater exe

			Process.Start (startInfo);
		}

		private void CreateUpdateFile ()
		{
			string filepath = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData) + "\\" + Globals.COMPANY_NAME + "\\" + UPDATE_FILE;

			if (!File.Exists (filepath)) {
				string dir = Path.GetDirectoryName (filepath);
				if (!Directory.Exists (dir)) {
					Directory.CreateDirectory (dir);
				}
			}
			File.WriteAllText (filepath, "URL=" + URL +"|VERSION=" + VERSION + "|PROCID=" + procid);
		}
	}
}
