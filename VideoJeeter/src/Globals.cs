/*
 * Holds application-wide constants for database location, video embedding, posting limits and
 * service credentials. The static constructor runs once, before first use of the class, and it is
 * the only place DB_CONNSTRING is set.
 */
using System;
using System.Web;

namespace VideoJeeter
{
    public class Globals
    {
        public const String DATA_PATH = "\\data\\";
        public const String DB_NAME = "videojeet.mdb";
        public readonly static String DB_CONNSTRING;
        public const int SEARCH_GAP = 3;
        /// <summary>
        /// The [videocode] token sits where the embed URL expects the video identifier.
        /// </summary>
        public const String EMBED_YOUTUBE = "<iframe width='420' height='315' src='http://www.youtube.com/embed/[videocode]' frameborder='0' allowfullscreen></iframe>";

        //Twitter
        public const String TWITTER_CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
        public const String TWITTER_CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";
        public const int TWITTER_MAX_LENGTH = 140;

        //Bitly
        public const String BITLY_USERNAME = "YOUR_BITLY_USERNAME";
        public const String BITLY_API_KEY = "YOUR_BITLY_API_KEY";

        //Apps Constants 
        public const String COMPANY_NAME = "ValteVia";
        public const String APP_NAME  = "Video Jeet";
        public const String APP_CODE = "videojeet";

        public const int DATABASE_VERSION = 4;

        static Globals() 
        {
            String appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The database path is the user's application data folder, then the company and
            // application folders, then DB_NAME.
            String appDataDBPath = appDataPath + @"\" + COMPANY_NAME + @"\" + APP_NAME + @"\" + DB_NAME;

            // The Jet 4.0 OLE DB provider is only available to 32-bit processes.
            DB_CONNSTRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + appDataDBPath ;
        }
        
    }
}
