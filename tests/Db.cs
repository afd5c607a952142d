using System;
using System.IO;
using System.Linq;
using VideoJeeter;
using static VideoJeeter.VideoFenvarexLib;

namespace Tests
{
    /// <summary>
    /// The program's database, kept in a folder of the test run's own: Mono reads the
    /// application data folder from XDG_CONFIG_HOME, which is set before Globals is first used.
    /// </summary>
    public static class Db
    {
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "videojeet-tests-" + Guid.NewGuid().ToString("N"));

        static Db()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        }

        public static string File
        {
            get { return Path.Combine(ConfigHome, Globals.COMPANY_NAME, Globals.APP_NAME, Globals.DB_NAME); }
        }

        /// <summary>
        /// A new database, made by the program's own routine.
        /// </summary>
        public static void Reset()
        {
            System.IO.File.Delete(File);
            VideoDB.CreateDB();
        }

        /// <summary>
        /// A version-1 database: the shipped schema only.
        /// </summary>
        public static void ResetToVersion1()
        {
            System.IO.File.Delete(File);
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            string schema = System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "videojeet.sql"));
            foreach (string qry in schema.Split(';').Where(q => q.Trim().Length > 0))
                DBManager.ExecuteNonQuery(qry, null);
        }

        public static Blog SaveBlog(string url, Blogtype type = Blogtype.Wordpress)
        {
            VideoDB.SaveBlog(new Blog
            {
                Url = url, Title = "Blog " + url, LoginID = "editor", Password = "secret", Type = type, State = PostState.Immediate,
                AutoUpdate = true, PostGap = 30, MaxPostCountDaily = 15, EmbedCode = Globals.EMBED_YOUTUBE
            }, false);
            return VideoDB.GetBlog(url);
        }

        public static Video SaveVideo(int blogid, string code, string title = null)
        {
            VideoDB.SaveVideo(new Video
            {
                BlogID = blogid, YoutubeCode = code, Title = title ?? "Video " + code, Description = "About " + code, Keywords = "",
                Categories = "Music", CollectedOn = DateTime.Now, Url = "http://youtube.com/watch?v=" + code
            });
            return VideoDB.GetVideoFromID(VideoDB.GetVidMaxID(blogid));
        }
    }
}
