/*
 * Searches YouTube's GData video feed for a keyword: the keyword is URL-encoded into a query URL,
 * and a YouTubeRequest is sent with a page size of 50 and auto-paging on. GetVideosForKeyword
 * reads the keyword from Parameters, stores the feed in Result and then raises Finished.
 * GetVideosForKeywordNoThread takes the keyword directly, asks for results ordered by publish
 * date, and returns the feed, or null on any exception.
 */
using Functions;
using Google.GData.Client;
using Google.GData.YouTube;
using Google.YouTube;
using System.Collections.Generic;

namespace ObroTro
{
    /*********************************************************
		VIDEOTUBE
		THIS CLASS IS THE COMMON PARSER FOR YOUTUBE VIDEO DATA.
     ********************************************************/
    public partial class ParserTube
    {

        //------------------------------------------------------------
        /// CONSTANTS
        //------------------------------------------------------------
        public   const string						APPLICATION_NAME					=   "Videojeet";
        /// <summary>
        /// Passed with APPLICATION_NAME into YouTubeRequestSettings by both fetch methods.
        /// </summary>
        public   const string						DEV					                =   "YOUR_DEVELOPER_KEY";
        public   const string						APIKEY_YOUTUBE						= 	"YOUR_API_KEY";		
        private  const string						YT_BASE_URL 						= 	"https://www.googleapis.com/youtube/v3/";
	 	/// <summary>
	 	/// Sets each page to 50 entries; with AutoPaging on, the feed can go past the first 50.
	 	/// </summary>
	 	public   const int 							PAGESIZE 							= 	50;
        //------------------------------------------------------------



        //------------------------------------------------------------
		///	OBJECTS
		//------------------------------------------------------------
		public	object							    Result;
		/// <summary>
		/// Must hold a "keyword" entry before GetVideosForKeyword runs: a missing key throws
		/// KeyNotFoundException, and a null dictionary throws before any request.
		/// </summary>
		public	Dictionary<string, object>			Parameters { get; set; }

        //------------------------------------------------------------
		public 	event FinishedDelegate 				Finished;
		/// <summary>
		/// Raised by CheckVidOnPage1NoThread after each keyword it checks.
		/// </summary>
		public 	event FinishedDelegate 				Updated;	
        //------------------------------------------------------------



        //------------------------------------------------------------
		/// GET VIDEOS
		//------------------------------------------------------------
		public void GetVideosForKeyword()
		{
            // ToString means a non-string value is searched by its text form.
            var keyword                     =   Parameters["keyword"].ToString();
            keyword                         =   keyword.URLEncode();

            //----------------------
            var url                         =   "http://gdata.youtube.com/feeds/api/videos?q=" + keyword;
            //----------------------

            var settings = new YouTubeRequestSettings(APPLICATION_NAME, DEV);
			settings.PageSize                = PAGESIZE;
            settings.AutoPaging              = true;
		    var request = new YouTubeRequest(settings);
		    // Result is typed object, so listeners must cast it back to Feed<Video>.
		    Result                          = request.Get<Video>(new FeedQuery(url));
		    // Raises Finished when a listener is subscribed; an exception from the request skips
		    // this call, so listeners hear nothing on failure.
		    if (Finished != null) Finished();
		}

        //------------------------------------------------------------
        public Feed<Video> GetVideosForKeywordNoThread(string keyword)
        {
            // Unlike GetVideosForKeyword, this method catches every exception from encoding or the
            // request.
            try
            {
                // The query here also adds orderby=published, so results come newest first.
                keyword                     =   keyword.URLEncode();

                //----------------------
                var url                     =   "http://gdata.youtube.com/feeds/api/videos?orderby=published&q=" + keyword;
                //----------------------

                var settings                =   new YouTubeRequestSettings(APPLICATION_NAME, DEV);
			    settings.PageSize           =   PAGESIZE;
                settings.AutoPaging         =   true;
		        var request                 =   new YouTubeRequest(settings);
		        return request.Get<Video>(new FeedQuery(url));
            }
            catch
            {
                // Returns null on any failure, so callers must test for null before using the
                // feed.
                return null;
            }
        }
        //------------------------------------------------------------

    }
}
