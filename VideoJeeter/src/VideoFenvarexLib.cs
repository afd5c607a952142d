/*
 * Holds the blog and video records and the static operations that act on them: listing a Blogger
 * account's blogs, creating a post on Blogger or WordPress, queuing video searches on the thread
 * pool, testing a WordPress login, pinging blog search and shortening a link. The posting methods
 * take a Blog loaded by VideoDB and a stored Video and return the post's link, which WorkerPoster
 * then shortens and announces. The search methods hand { keyword, blog } or { uploader, blog }
 * object arrays to WorkerSearcher callbacks, so they return at once while the searches run
 * concurrently. GetWebPageData reports network failures as a result flag instead of throwing, and
 * ShortenURL checks that flag before parsing the reply with SerializeJSON.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Google.GData.Blogger;
using System.Net;
using Google.GData.Client;
using System.Web.Script.Serialization;
using System.IO;
using System.Threading;
using Functions;
using Twitterizer;
using ObroTro;
using JoeBlogs;

using Facebook;

namespace VideoJeeter
{
    public class VideoFenvarexLib
    {
        public const int MAX_TAG_COUNT = 20;

        /// <summary>
        /// One blog's account details, schedule and social-media tokens. MakePost and the workers
        /// read these fields directly, and SaveBlog writes the error flags back.
        /// </summary>
        public class Blog
        {
            /// <summary>
            /// Common starting value for all four schedule dates of a new Blog, so an unset date is
            /// a fixed past date rather than DateTime.MinValue.
            /// </summary>
            public readonly static DateTime BEGIN_DATE = new DateTime(2011, 9, 22);
            public int ID;
            public string Url;
            public string LoginID;
            public string Password;
            public string Title;
            public DateTime LastUpdatedOn;
            public DateTime NextUpdateOn;
            public int MaxPostCountDaily;
            public bool AutoUpdate;
            public PostState State;
            public bool PingSearch;
            public string Note;
            /// <summary>
            /// Minutes between posts: AssignPosting and a successful WordPress post both set
            /// NextUpdateOn to now plus this value.
            /// </summary>
            public int PostGap;

            public string NewPostFeedUrl;
            public DateTime LastSearchOn;
            public DateTime NextSearchOn;
            /// <summary>
            /// When true, Blogger receives isDraft=true and WordPress receives publish=false.
            /// </summary>
            public bool IsDraft;
            /// <summary>
            /// Used for Blogger posts only, with the marker [videocode] replaced by the video's
            /// code; WordPress posts use a fixed iframe instead.
            /// </summary>
            public string EmbedCode;
            public bool DontAutoSearch;
            public Blogtype Type;

            public string TwScreenName;
            public string TwToken;
            public string TwTokenSecret;
            public string TwUserID;

            public string Category;
            public bool HasCaptchaError;
            public bool TwitterError;
            public string FacebookAccessToken;
            public bool FacebookError;

            /// <summary>
            /// When true, AddVideos skips any new video whose description contains "http".
            /// </summary>
            public bool Disqualify;
            public string FBAppID;
            public string FBAppSecret;

            /// <summary>
            /// An empty value makes MakePost skip the Facebook page post.
            /// </summary>
            public string FBPageAccessToken;
            public string FBPageID;

            public string Refresh_Token;
            public string Success_Code;
            public string Access_Token;
            public string BlogID;
            public string SelfLink;

            /// <summary>
            /// Loaded from VideoDB by ID on the first read and cached; assigning null makes the
            /// next read load it again.
            /// </summary>
            private List<string> _keywords;
            public List<string> Keywords
            {
                get
                {
                    if (_keywords == null)
                        _keywords = VideoDB.GetBlogKeywords(ID);
                    return _keywords;
                }
                set
                {
                    _keywords = value;
                }
            }

            /// <summary>
            /// Loaded and cached like Keywords. The search methods read channels straight from
            /// VideoDB and use only the text after the last '/'.
            /// </summary>
            private List<string> _channels;
            public List<string> Channels
            {
                get
                {
                    if (_channels == null)
                        _channels = VideoDB.GetBlogChannels(ID);
                    return _channels;
                }
                set
                {
                    _channels = value;
                }
            }

            /// <summary>
            /// Starts every schedule date at BEGIN_DATE and the Facebook page fields as empty
            /// strings, which MakePost's IsNullOrEmpty checks treat as not configured.
            /// </summary>
            public Blog()
            {
                LastUpdatedOn = BEGIN_DATE;
                NextUpdateOn = BEGIN_DATE;
                LastSearchOn = BEGIN_DATE;
                NextSearchOn = BEGIN_DATE;
                Disqualify = false;
                FBAppID = "";
                FBAppSecret = "";
                FBPageAccessToken = "";
                FBPageID = "";

            }


        }

        /// <summary>
        /// One collected clip for one blog. Keywords and Categories hold comma-separated lists that
        /// the posting methods split into tags, and Posted with PostedOn marks it as done.
        /// </summary>
        public class Video
        {
            public int ID;
            public int BlogID;
            public string Keywords;
            public string Categories;
            public string Description;
            public string Title;
            public string Thumbnail;

            public string Author;

            public DateTime CollectedOn;
            public int Rating;
            public bool Posted;
            public DateTime PostedOn;

            public string YoutubeCode;
            public string Url;
        }

        public VideoFenvarexLib.Blog BlogToUpdate;

        public enum Blogtype
        {
            Blogger = 1,
            Wordpress = 2
        }
        public enum PostState
        {
            Draft = 1,
            Publish = 2,
            Continuous = 3,
            Immediate = 4
        }

        /// <summary>
        /// Signs in to Blogger with GData credentials and reads the account's blog list feed. Each
        /// entry becomes a Blog with only Title, Url and NewPostFeedUrl filled, and every other
        /// field left at the constructor defaults.
        /// </summary>
        public static List<VideoFenvarexLib.Blog> GetBlogs(string emailid, string pass)
        {
            BloggerService bs = new BloggerService("blogger");
            bs.Credentials = new GDataCredentials(emailid, pass);
            FeedQuery query = new FeedQuery();
            query.Uri = new Uri("http://www.blogger.com/feeds/default/blogs");
            AtomFeed resultFeed = bs.Query(query);



            List<VideoFenvarexLib.Blog> bloglist = new List<VideoFenvarexLib.Blog>();
            foreach (AtomEntry blog in resultFeed.Entries)
            {
                VideoFenvarexLib.Blog newb = new VideoFenvarexLib.Blog();
                newb.Title = blog.Title.Text;
                newb.Url = blog.AlternateUri.Content;
                for (int i = 0; i < blog.Links.Count; i++)
                {
                    // The first link whose rel is the GData post relation is where new posts are
                    // sent; an entry without one leaves NewPostFeedUrl null.
                    if (blog.Links[i].Rel.Equals("http://schemas.google.com/g/2005#post"))
                    {
                        newb.NewPostFeedUrl = blog.Links[i].HRef.ToString();
                        break;
                    }
                }
                bloglist.Add(newb);
            }

            return bloglist;

        }

        /// <summary>
        /// Builds a Blogger post resource and sends it through BloggerAPI.GetBloggerRequest,
        /// returning the url field of the reply as the new post's address.
        /// </summary>
        public static string CreateBloggerPost(Blog blog, Video video)
        {

            string url = "blogs/" + blog.BlogID + "/posts";


            // Labels are the video's categories followed by its keywords, split on commas with
            // empty pieces dropped, so "a,,b" and "c," give a, b, c.
            List<string> tags = new List<string>();
            foreach (string cat in video.Categories.Split(','))
            {
                if (cat.Length > 0)
                    tags.Add(cat);
            }
            foreach (string key in video.Keywords.Split(','))
            {
                if (key.Length > 0)
                    tags.Add(key);
            }


            // Content is the embed code with [videocode] replaced, then the video description and
            // the blog's note as HTML paragraphs.
            dynamic data = Newtonsoft.Json.Linq.JObject.FromObject(new
            {
                kind = "blogger#post",
                blog = new { id = blog.BlogID },
                title = video.Title,
                content = blog.EmbedCode.Replace("[videocode]", video.YoutubeCode) + video.Description.ToHtmlParagraphs() + blog.Note.ToHtmlParagraphs(),
                labels = tags.ToArray()
            });


            Dictionary<string, string> parameter = new Dictionary<string, string>();
            if (blog.IsDraft)
            {
                parameter.Add("isDraft", "true");
            }

            dynamic postdata = BloggerAPI.GetBloggerRequest(url, parameter, blog, data);

            return (string)postdata.url;

        }

        /// <summary>
        /// Publishes through the XML-RPC endpoint at the blog's /xmlrpc.php. On success it marks
        /// the video posted, moves the blog's last and next update dates, and returns a relative
        /// "?p=id" path that MakePost joins with blog.Url. If NewPost or any of the saves fails, it
        /// returns an empty string.
        /// </summary>
        public static string CreateWordPressPost(Blog blog, Video video)
        {

            string url = blog.Url;

            if (url.EndsWith("/"))
                url += "xmlrpc.php";
            else
                url += "/xmlrpc.php";

            IWordPressWrapper wpw = new WordPressWrapper(url, blog.LoginID, blog.Password);


            JoeBlogs.Post post = new JoeBlogs.Post();
            // Always a fixed YouTube iframe; blog.EmbedCode is not used here.
            post.Body = Globals.EMBED_YOUTUBE
                        .Replace("[videocode]", video.YoutubeCode)
                        + video.Description.ToHtmlParagraphs()
                        + blog.Note.ToHtmlParagraphs();
            post.Categories = video.Categories.Split(',');
            // Keywords go through GetWordInLimit(250) before splitting on commas, and empty pieces
            // are kept here.
            post.Tags = video.Keywords.GetWordInLimit(250).Split(',');

            post.Title = video.Title;
            post.DateCreated = DateTime.Now.AddHours(-6);


            // A set blog category replaces the video's categories, and is created first if the
            // blog lacks it. Any failure here is swallowed, and post.Categories then keeps the
            // video's own categories because the assignment comes last.
            if (!string.IsNullOrEmpty(blog.Category))
            {
                try
                {
                    IEnumerable<JoeBlogs.Category> cat = wpw.GetCategories();
                    if (!(cat.Any(x => x.Name == blog.Category)))
                        wpw.NewCategory(blog.Category, 0, blog.Category, blog.Category);
                    post.Categories = new string[] { blog.Category };
                }
                catch (Exception ex)
                {

                }
            }

            int postid;
            try
            {
                // Publishes at once unless the blog is set to draft.
                postid = wpw.NewPost(post, !blog.IsDraft);


                video.Posted = true;
                video.PostedOn = DateTime.Now;

                VideoDB.SaveVideo(video);

                // The next post is due PostGap minutes later, e.g. PostGap 90 at 14:00 gives
                // 15:30.
                blog.LastUpdatedOn = DateTime.Now;
                VideoDB.ChangeBlogLastUpdateDate(blog.ID, blog.LastUpdatedOn);
                blog.NextUpdateOn = DateTime.Now.AddMinutes(blog.PostGap);
                VideoDB.ChangeBlogNextUpdateDate(blog.ID, blog.NextUpdateOn);

                string posturl = "";
                if (blog.Url.EndsWith("/"))
                    posturl += "?p=" + postid;
                else
                    posturl += "/?p=" + postid;

                return posturl;
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// Queues one SearchYoutube job per keyword and one SearchChannels job per channel, then
        /// returns without waiting. It does the same work as Supervisor.AssignYouTubeSearch.
        /// </summary>
        public static void SearchForBlogUpdates(Blog blog)
        {
            List<string> searchkeywords = VideoDB.GetBlogKeywords(blog.ID);
            foreach (string keyword in searchkeywords)
            {
                object[] data = { keyword, blog };
                ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchYoutube), data);
            }

            List<string> searchchannels = VideoDB.GetBlogChannels(blog.ID);
            foreach (string channel in searchchannels)
            {
                // Only the last path segment is used as the uploader name, so ".../user/abc" and
                // ".../user/abc/" give "abc".
                string[] channelsplit = channel.TrimEnd('/').Split('/');
                string uploader = channelsplit[channelsplit.Length - 1];
                object[] data = { uploader, blog };
                ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchChannels), data);
            }
        }

        /// <summary>
        /// Queues relevance-ordered keyword searches. Unlike SearchYoutube, these jobs leave the
        /// blog's search dates unchanged.
        /// </summary>
        public static void SearchForTopVids(Blog blog)
        {

            List<string> searchkeywords = VideoDB.GetBlogKeywords(blog.ID);
            foreach (string keyword in searchkeywords)
            {
                object[] data = { keyword, blog };
                ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchYoutubeTop), data);
            }
        }

        /// <summary>
        /// Returns true when the XML-RPC login lists at least one author. Errors thrown by the
        /// wrapper are not caught here.
        /// </summary>
        public static bool TestWordpressBlog(string url, string login, string pass)
        {
            if (url.EndsWith("/"))
                url += "xmlrpc.php";
            else
                url += "/xmlrpc.php";

            IWordPressWrapper wpw = new WordPressWrapper(url, login, pass);
            if (wpw.GetAuthors().Count() > 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Sends the blog title and URL as URL-encoded query parameters. Returns true only when the
        /// reply body is exactly "Thanks for the ping.", so any other wording gives false.
        /// </summary>
        public static bool PingGoogleBlogSearch(string blogtitle, string blogurl)
        {
            string url = "http://blogsearch.google.com/ping?";
            string post = "name=" + blogtitle.URLEncode() + "&url=" + blogurl.URLEncode();
            url += post;
            string retval = Functions.Functions.GetWebPageData(url, "");
            if (retval == "Thanks for the ping.")
                return true;
            else
                return false;
        }

        /// <summary>
        /// On success returns result true with the trimmed body as content. On a WebException it
        /// returns result false, the error response's headers (or an empty string) as content, and
        /// an error message. Other exception types, such as a malformed URL in WebRequest.Create,
        /// are not caught.
        /// </summary>
        public static Dictionary<string, object> GetWebPageData(string strURL)
        {
            string strResult;
            StreamReader objReader = null;

            try
            {
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(strURL);
                objRequest.Method = "GET";

                HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse();


                objReader = new StreamReader(objResponse.GetResponseStream());

                strResult = objReader.ReadToEnd().Trim();

                Dictionary<string, object> retval = new Dictionary<string, object> 
                
                { 
                    { "result", true },
                    { "content", strResult }
                };

                return retval;
            }
            catch (WebException ex)
            {

                Dictionary<string, object> retval = new Dictionary<string, object>
                { 
                    { "result", false },
                    { "content", ex.Response != null ? ex.Response.Headers.ToString() : "" },
                    { "error", "There was an error fetching data from the network."}
                };
                // The error response holds its connection until it is closed.
                if (ex.Response != null) ex.Response.Close();

                return retval;

            }
            finally
            {
                // Closes the reader in every outcome; it is still null if the request failed
                // before a response arrived.
                if (objReader != null)
                {
                    objReader.Close();
                }
            }
        }

        /// <summary>
        /// Parses JSON with JavaScriptSerializer, raising MaxJsonLength to the input length so long
        /// replies are accepted. A bare boolean gives an empty dictionary, and any other top-level
        /// value must be a JSON object because it is cast to a dictionary.
        /// </summary>
        public static Dictionary<string, object> SerializeJSON(string data)
        {
            JavaScriptSerializer jsonserializer = new JavaScriptSerializer();
            if (data.Length > jsonserializer.MaxJsonLength)
                jsonserializer.MaxJsonLength = data.Length;

            object resultdata = jsonserializer.DeserializeObject(data);
            if (resultdata.GetType() != typeof(bool))
            {
                return (Dictionary<string, object>)resultdata;
            }
            else
                return (new Dictionary<string, Object>());
        }

        /// <summary>
        /// Asks the bitly v3 shorten API for a short link. It returns "" when the request fails,
        /// the long URL when status_code is not 200, and data.url otherwise. A reply without those
        /// keys throws, and MakePost catches that and falls back to the long link.
        /// </summary>
        public static string ShortenURL(string longurl)
        {
            StringBuilder url = new StringBuilder("http://api.bitly.com/v3/shorten?login=[login]&apiKey=[apikey]&longUrl=[longurl]&format=json");
            url.Replace("[login]", "YOUR_BITLY_LOGIN");
            url.Replace("[apikey]", Globals.BITLY_API_KEY);
            url.Replace("[longurl]", longurl.URLEncode());

            Dictionary<string, object> results = GetWebPageData(url.ToString());
            string jsondata;
            if ((bool)results["result"])
                jsondata = results["content"].ToString();
            else
                return "";

            Dictionary<string, object> content = SerializeJSON(jsondata);
            if (Convert.ToInt32(content["status_code"]) == 200)
            {
                Dictionary<string, object> data = (Dictionary<string, object>)content["data"];
                return data["url"].ToString();
            }
            else
                return longurl;
        }



    }
}
