/*
 * Runs web lookups for YouTube videos, channels and keywords, plus the data classes they fill. The
 * void job methods take no arguments: they read inputs from the Parameters dictionary, fetch data
 * from GData feeds, scraped HTML pages or a JSON endpoint, store the outcome in Result and then
 * raise Finished. Callers must fill Parameters before starting a job and read Result when Finished
 * fires. GetUserInfo, GetUploaderVideos, GetBacklinks and the static helpers take arguments and
 * return values directly, and ConvertToVidInfo turns typed VideoInfoInt rows into display strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.GData.YouTube;
using Google.GData.Client;
using Google.YouTube;
using RestSharp;
using System.IO;
using System.Net;
using System.Web;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Functions;
using AE2;

using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using System.Dynamic;

namespace ObroTro
{
    public partial class ParserTube
    {
        #region Global Variables

		/// <summary>
		/// Maps category ids to display names. The ids are sparse (there is no 3–9, 11–14 or 16),
		/// so indexing a missing id throws KeyNotFoundException, and ids 23 and 34 share the name
		/// Comedy.
		/// </summary>
		public readonly Dictionary<int, string> YT_CATEGORIES = new Dictionary<int, string>
        {
            { 1, "Film & Animation" },
            { 2, "Autos & Vehicles" },
            { 10, "Music" },
            { 15, "Pets & Animals" },
            { 17, "Sports" },
            { 18, "Short Movies" },
            { 19, "Travel & Events" },
            { 20, "Gaming" },
            { 21, "Videoblogging" },
            { 22, "People & Blogs" },
            { 23, "Comedy" },
            { 24, "Entertainment" },
            { 25, "News & Politics" },
            { 26, "Howto & Style" },
            { 27, "Education" },
            { 28, "Science & Technology" },
            { 29, "Nonprofits & Activism" },
            { 30, "Movies" },
            { 31, "Anime/Animation" },
            { 32, "Action/Adventure" },
            { 33, "Classics" },
            { 34, "Comedy" },
            { 35, "Documentary" },
            { 36, "Drama" },
            { 37, "Family" },
            { 38, "Foreign" },
            { 39, "Horror" },
            { 40, "Sci-Fi/Fantasy" },
            { 41, "Thriller" },
            { 42, "Shorts" },
            { 43, "Shows" },
            { 44, "Trailers" }
        };
		#endregion

		#region Threaded Job
		//-------------------------- used to get search result on youtube
		
		public class KeywordSimilar
		{
			/// <summary>
			/// One suggestion built by GetSimilarKeywords; the three volumes stay 0 when the
			/// response has a null count entry for it.
			/// </summary>
			public string Keyword;
			public int Volume_Broad;
			public int Volume_Exact;
			public int Volume_Phrase;
			public string VideoOnPage1;
		}
		
		
		/// <summary>
		/// Channel totals read by GetUserInfo from the profile entry, plus one page of the
		/// channel's uploads.
		/// </summary>
		public class UserChannelInfo
		{
			public int SubscriberCount;
			public int ViewCount;
			public int TotalVidViews;
			public Feed<Video> Videos;
		}
		

		/// <summary>
		/// Makes two blocking requests: XDocument.Load fetches the Atom profile entry, then
		/// GetUploaderVideos fetches the uploads feed. A missing element or attribute ends in a
		/// NullReferenceException, and a count above int.MaxValue throws OverflowException from
		/// Convert.ToInt32.
		/// </summary>
		public UserChannelInfo GetUserInfo(string username)
		{
			string requestUrl = "http://gdata.youtube.com/feeds/api/users/" + username;
            XNamespace gd = "http://gdata.youtube.com/schemas/2007";
            XNamespace atom = "http://www.w3.org/2005/Atom";
            XDocument xml = XDocument.Load(requestUrl);
			
			UserChannelInfo uc = new UserChannelInfo();
			// statistics is in the gd namespace under the root atom entry; if either is absent,
			// Element returns null and the next line throws.
			XElement stat = xml.Element(atom + "entry").Element(gd + "statistics");
			
			uc.SubscriberCount = Convert.ToInt32(stat.Attribute("subscriberCount").Value);
			uc.TotalVidViews = Convert.ToInt32(stat.Attribute("totalUploadViews").Value);
			uc.ViewCount = Convert.ToInt32(stat.Attribute("viewCount").Value);
			uc.Videos = GetUploaderVideos(username);
			
			return uc;
		}
		
		/// <summary>
		/// Returns only the first page of the uploader's feed, ordered by publish time; with
		/// AutoPaging off, it holds at most PAGESIZE entries.
		/// </summary>
		public Feed<Video> GetUploaderVideos(string uploadername)
		{
			string requestUrl = "http://gdata.youtube.com/feeds/api/users/" + uploadername + "/uploads?orderby=published";
		
			YouTubeRequestSettings settings = new YouTubeRequestSettings(APPLICATION_NAME, DEV);
			settings.PageSize = PAGESIZE;
			settings.AutoPaging = false;
			
			YouTubeRequest request = new YouTubeRequest(settings);

			return request.Get<Video>(new FeedQuery(requestUrl));
		}
	
		/// <summary>
		/// Loads the feed for Parameters["videoid"] and stores the whole Feed&lt;Video&gt; in
		/// Result; Finished is null-checked, so running with no subscriber is allowed.
		/// </summary>
		public void GetVideoDetails() 
		{
			string videoid = Parameters["videoid"].ToString();
			
			// Set request URL
			string requestUrl = "http://gdata.youtube.com/feeds/api/videos/" + videoid;
			
			YouTubeRequestSettings settings = new YouTubeRequestSettings(APPLICATION_NAME, DEV);
			settings.PageSize = 10;
			settings.AutoPaging = false;
			
			YouTubeRequest request = new YouTubeRequest(settings);

			Result = request.Get<Video>(new FeedQuery(requestUrl));
			if (this.Finished != null) this.Finished();
		}
		
		/// <summary>
		/// Scrapes up to five HTML result pages and counts result items across all of them, so the
		/// rank is an overall position. For example, with 20 items on page 1, a match as the 3rd
		/// item on page 2 gives Result = 23. Pages where the XPath matches nothing add nothing to
		/// the count.
		/// </summary>
		public void GetVideoRankParse()
		{
			
			#region Get Query Parameters
			string keyword = Parameters["keyword"].ToString();
			string vidid = Parameters["videoid"].ToString();
			int limit = 0;
			#endregion
			
			// Reset first, so a run that never finds the video reports 0.
			Result = 0; 
			keyword = Functions.Extensions.URLEncode(keyword);
			for (int n = 1; n <= 5; n++)
			{
				string url = "http://www.youtube.com/results?search_query=" + keyword + "&page=" + n;
				
				HtmlWeb web = new HtmlWeb();
				HtmlDocument doc = web.Load(url);
				
				// The class attribute must equal this whole string, asterisk and trailing space
				// included; an item whose class differs at all is not counted.
				HtmlNodeCollection colnodes = doc.DocumentNode.SelectNodes("//div[@class=\"result-item *sr \"]");
				if (colnodes != null)
				{
					foreach (HtmlNode node in colnodes)
					{
						limit++;
						// A substring test on the item's inner HTML, so any item whose markup
						// contains the id counts as the match.
						if (node.InnerHtml.Contains(vidid))
						{
							Result = limit;
							if (this.Finished != null) this.Finished();
							return;
						}	
					}
				}
			}
			
			if (this.Finished != null) this.Finished();
		}
		
		//must be in non-ui thread
		public void GetVideoRank()
		{
			#region Get Query Parameters
			// PageSize is maxLimit and AutoPaging is on, so walking Entries can trigger further
			// page requests. The loop ends at the first match or once the position passes
			// maxLimit. With maxLimit 3, a match in 3rd place gives rank 3. If the video is in 4th
			// place, limit reaches 4 after three misses and rank stays 0.
			int maxLimit = Convert.ToInt32(Parameters["maxLimit"]);
			string keyword = HttpUtility.UrlEncode(Parameters["keyword"].ToString());
			string vidid   = Parameters["videoid"].ToString();
			int rank = 0;
			#endregion
			
			string requestUrl = "http://gdata.youtube.com/feeds/api/videos?q=" + keyword;
			
			YouTubeRequestSettings settings = new YouTubeRequestSettings(APPLICATION_NAME, DEV);
			settings.PageSize = maxLimit;
			settings.AutoPaging = true;
			
			YouTubeRequest request = new YouTubeRequest(settings);

			Feed<Video> out_vidfeed = request.Get<Video>(new FeedQuery(requestUrl));
			
			int limit = 1;
			foreach(Video vid in out_vidfeed.Entries)
			{
				// The id is matched as a substring of the watch page URL.
				if (vid.WatchPage.AbsoluteUri.Contains(vidid))
				{
					rank = limit;
					break;
				}
				else limit++;
				
				if (limit > maxLimit) 
				{
					rank = 0;
					break;
				}
			}
			
			Result = rank;
			if (this.Finished != null) this.Finished();
		}
		
		/// <summary>
		/// The JSON holds two parallel arrays, where keywords[n] pairs with count[n]. Any entry
		/// that throws is dropped by the empty catch, for example when count is shorter than
		/// keywords. The remaining entries keep their order in the SortableList placed in Result.
		/// </summary>
		public void GetSimilarKeywords()
		{
			string keyword = Parameters["keyword"].ToString();
			string requestUrl = "https://ads.youtube.com/keyword_tool_ajax?action_get_kw_by_score=1&query=" + Functions.Extensions.URLEncode(keyword) + "&lang=en";
			
			string json = GetWebPageData(requestUrl);
			JavaScriptSerializer ser = new JavaScriptSerializer();
			
			// These casts assume the root is an object holding both arrays; otherwise they throw,
			// because they sit outside the per-entry try.
			var jdata = (Dictionary<string, object>)ser.DeserializeObject(json);
			
			object[] objKeywords = (object[])jdata["keywords"];
	      	object[] adsCounts   = (object[])jdata["count"];
			SortableList<KeywordSimilar> keywords = new SortableList<KeywordSimilar>();
			
			for(int n=0; n <= objKeywords.Count() - 1; n++)
			{
				try
				{
					KeywordSimilar keyword_obj = new KeywordSimilar();
					
					keyword_obj.Keyword = objKeywords[n].ToString();
					var kvol = (Dictionary<string, object>)adsCounts[n];
					if (kvol != null)
					{
						keyword_obj.Volume_Broad = Convert.ToInt32(kvol["broad"]);
						keyword_obj.Volume_Exact  = Convert.ToInt32(kvol["exact"]);
						keyword_obj.Volume_Phrase = Convert.ToInt32(kvol["phrase"]);
					}
					
					//from youtube
					keywords.Add(keyword_obj);
					
				}catch{}
			}
			
			
			Result = keywords;
			if (this.Finished != null) this.Finished();
			
		}
		
		/// <summary>
		/// Runs one Google search per keyword Title and raises Finished once per keyword, with
		/// Result set to text such as "2-Yes" or "2-No". A handler must read Result before the next
		/// iteration overwrites it. A failed download returns "---", which contains neither marker
		/// and so reports No.
		/// </summary>
		public void CheckVidOnPage1() 
		{
			#region Query parameters
			List<Keyword> keywords = (List<Keyword>)Parameters["keywords"];
			#endregion
			
			for(int n=0; n<=keywords.Count-1; n++)
			{
				Keyword kwd = keywords[n];
				string requestUrl = "http://www.google.com/search?q=" + Functions.Extensions.URLEncode(kwd.Title);
				string strwebsrc = DownloadWebPage(requestUrl);
				if (strwebsrc.Contains("videobox") && strwebsrc.Contains("youtube.com/watch"))
					Result = n + "-Yes";
				else Result = n + "-No";
				
				if (this.Finished != null) this.Finished();
			}
		}
		
		//non-threaded removal in case there is memory leak issue in threads
		public void CheckVidOnPage1NoThread()
		{
			#region Query parameters
			List<Keyword> keywords = (List<Keyword>)Parameters["keywords"];
			#endregion
			
			// During the loop Result holds the current index so Updated handlers can show
			// progress. Just before Finished, it is replaced by the list of flags, one per
			// keyword, in input order.
			List<bool> values = new List<bool>();
			for(int n=0; n<=keywords.Count-1; n++)
			{
				Keyword kwd = keywords[n];
				string requestUrl = "http://www.google.com/search?q=" + Functions.Extensions.URLEncode(kwd.Title);
				string strwebsrc = DownloadWebPage(requestUrl);
				
				if (strwebsrc.Contains("videobox") && strwebsrc.Contains("youtube.com/watch")) 
					values.Add(true);
				else values.Add(false);
				
				Result = n;
				if (Updated != null) Updated(); //notify update on percentage
			}
			Result = values;
			if (this.Finished != null) this.Finished();
		}
		
		/// <summary>
		/// Unlike DownloadWebPage, this method has no catch, so an HTTP error status or network
		/// failure reaches the caller as a WebException from GetResponse. The body is returned
		/// trimmed.
		/// </summary>
		public string GetWebPageData(string strURL)
        {
            HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(strURL);
            objRequest.Method = "GET";
            HttpWebResponse objResponse= (HttpWebResponse) objRequest.GetResponse();
            System.IO.StreamReader sr = new System.IO.StreamReader(objResponse.GetResponseStream());
            string strResult;
            strResult = sr.ReadToEnd().Trim();
            sr.Close();
            return strResult;
        }
		
		/// <summary>
		/// Takes the text after the first "?" (the whole string if there is none), splits it on
		/// "&amp;" and keeps the value of the last "v=" part. For example,
		/// "watch?v=abc&amp;feature=x" gives "abc", and "v=abc#t=10" gives "abc#t=10" because a
		/// fragment is not removed. The result is "" when no part starts with "v=".
		/// </summary>
		public static string GetVideoIDFromUrl(string url)
		{
			url = url.Substring(url.IndexOf("?") + 1);
			
		    string[] p = url.Split('&');
		    string vid = "";
		    foreach (string s in p)
		    {
		        if (s.StartsWith("v="))
		            vid = s.Substring(s.IndexOf("v=") + 2);
		    }
		    
		    return vid;
		}
		
		/// <summary>
		/// Returns "---" instead of throwing on any failure, so callers that test the text with
		/// Contains treat a failed download as no match.
		/// </summary>
		public string DownloadWebPage(string Url)
        {
			try
			{ 
	            HttpWebRequest webrq = (HttpWebRequest)WebRequest.Create(Url);
	            webrq.UserAgent = ".NET Framework/2.0";//<- if you don't add this line, result is can't get real source
	            
	            System.Net.WebResponse myResponse = webrq.GetResponse();
	            System.IO.Stream responseStream = myResponse.GetResponseStream();
	            
	            System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream);
	            string downloadString = streamReader.ReadToEnd();
	            
	            streamReader.Close();
	            responseStream.Close();
	            myResponse.Close();
	            
	            return (downloadString);
            } 
            catch { return "---";}
        }
		
		
		
		
		#region Get Backlinks
		public class Backlinks
		{
			public string Title;
			public string URL;
		}
		
		/// <summary>
		/// Reads the total count from the result button and each link from the result table, and
		/// assigns totalBacklinks on both paths. When the button is absent, the list is empty and
		/// the total is 0.
		/// </summary>
		public List<Backlinks> GetBacklinks(string vidurl, out int totalBacklinks)
		{
			string requestUrl = "http://siteexplorer.search.yahoo.com/search?bwm=i&p=" + vidurl;
			
			HtmlWeb web = new HtmlWeb();
			HtmlDocument doc = web.Load(requestUrl);
			HtmlNode resrow = doc.DocumentNode.SelectSingleNode("//ol[@id=\"results-tab\"]/li/span[@class=\"btn\"]");
			
			
			List<Backlinks> bls = new List<Backlinks>();
			if (resrow!=null)
			{
				totalBacklinks = StripNonNumeric(resrow.InnerText);
				HtmlNodeCollection tds = doc.DocumentNode.SelectNodes("//table[@id=\"result-list\"]//td[@class=\"info\"]/a");
				if (tds != null && tds.Count > 0)
				{
					foreach(HtmlNode td in tds)
					{
						Backlinks bl = new Backlinks();
						bl.Title = td.InnerHtml;
						bl.URL = td.Attributes["href"].Value;
						bl.URL = HttpUtility.UrlDecode(bl.URL.Substring(bl.URL.IndexOf("/**") + 3));
						bls.Add(bl);
					}
				}
				
				return bls;
			}
			else
			{
				totalBacklinks = 0;
				return bls;
			}
		}

		/// <summary>
		/// Removes every non-digit and parses what is left, so "1,234 results" gives 1234 and "-5"
		/// gives 5. Text with no digits leaves "", which throws FormatException, and more than ten
		/// digits can overflow.
		/// </summary>
		public static int StripNonNumeric(string str)
		{
			return Convert.ToInt32(Regex.Replace( str, @"\D", ""));
		}
		#endregion
		
		#region From Video Info to Video Info Int
		/// <summary>
		/// String form of a video row for display; ConvertToVidInfo leaves VideoID, NumLikes,
		/// NumDislikes, ChannelID, ChannelTitle and Thumbnail unset.
		/// </summary>
		public class VideoInfo
		{
			public string Rank;
			public string Title;
			public string URL;
			public string ViewCount;
			public string CommentCount;
			public string FavoriteCount;
			public string Rating;
			public string Published;
			public string Keywords;
			public string Category;
			public string Description;
			public string Uploader;
			public string VideoID;
			public int NumLikes;
			public int NumDislikes;
			public string ChannelID;
			public string ChannelTitle;
			public string Thumbnail;
		}
		
		/// <summary>
		/// Typed source row converted by ConvertToVidInfo.
		/// </summary>
		public class VideoInfoInt
		{
			public int Rank { get; set; }
			public string Title { get; set; }
			public string URL { get; set; }
			public int ViewCount { get; set; }
			public int CommentCount { get; set; }
			public int FavoriteCount { get; set; }
			public double Rating { get; set; }
			public DateTime Published { get; set; }
			public string Keywords { get; set; }
			public string Category { get; set; }
			public string Description { get; set; }
			public string Uploader { get; set; }
		}
		
		/// <summary>
		/// Maps rows one to one in input order. Counts go through FormatNum and dates through
		/// GetRelativeTime. A rating of 0 becomes "--", and other ratings use "#.##": 3.456 gives
		/// "3.46" and 0.5 gives ".5". A null Category, Description, Keywords, Title or Uploader
		/// throws on ToString, while URL is copied as is.
		/// </summary>
		public static List<VideoInfo> ConvertToVidInfo(List<VideoInfoInt> vidints)
		{
			List<VideoInfo> vids = new List<VideoInfo>();
			foreach(VideoInfoInt vid in vidints)
			{
				VideoInfo video = new VideoInfo();
				video.Rank = vid.Rank.ToString();
				video.Category = vid.Category.ToString();
				video.CommentCount = Functions.Functions.FormatNum(vid.CommentCount);
				video.Description = vid.Description.ToString();
				video.FavoriteCount = Functions.Functions.FormatNum(vid.FavoriteCount);
				video.Keywords = vid.Keywords.ToString();
				video.Published = Functions.Functions.GetRelativeTime(vid.Published);
				video.Rating = (vid.Rating != 0) ? vid.Rating.ToString("#.##") : "--";
				
				video.Title = vid.Title.ToString();
				video.Uploader = vid.Uploader.ToString();
				video.URL = vid.URL;
				video.ViewCount = Functions.Functions.FormatNum(vid.ViewCount);
			
				vids.Add(video);
			}
			
			return vids;
		}
		
		/// <summary>
		/// Typed keyword row; VidOnPage1 is nullable so a row can hold no answer as well as true or
		/// false.
		/// </summary>
		public class KeywordInt
		{
			public string Title { get; set; }
			public string Parent { get; set; }
			public int WordCount { get; set; }
			public int CharCount { get; set; }
			public int Broad { get; set; }
			public int Exact { get; set; }
			public int Phrase { get; set; }
			public bool? VidOnPage1 { get; set; }
		}
		#endregion
		
		#region Tree classes
		/// <summary>
		/// String-typed keyword row; the page-1 checks read only Title.
		/// </summary>
		public class Keyword 
		{
			public string Title { get; set; }
			public string Parent { get; set; }
			public string WordCount { get; set; }
			public string CharCount { get; set; }
			public string Broad { get; set; }
			public string Exact { get; set; }
			public string Phrase { get; set; }
			public string VidOnPage1 { get; set; }
		}
		
		/// <summary>
		/// A property name and a direction for sorting.
		/// </summary>
		public class SortInfo
		{
			public string Property;
			public bool Ascending;
		}
		
		#endregion
		
		#endregion
    }
}
