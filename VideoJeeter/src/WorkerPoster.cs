/*
 * Publishes one stored video and then spreads its link. PostBlog, queued on the thread pool once
 * per blog, takes the blog's next unposted video, and the MakePost overload taking a video id
 * loads both records itself. Both fill empty keywords from the watch page before the main MakePost
 * posts to Blogger or WordPress, marks the video posted, optionally pings blog search, shortens
 * the link and announces it on Twitter and a Facebook page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Functions;
using System.Net;
using System.IO;
using Twitterizer;
using Facebook;

namespace VideoJeeter
{
    public static class WorkerPoster
    {



        /// <summary>
        /// Receives the Blog as the pool state object, and does nothing when the blog has no
        /// unposted video.
        /// </summary>
        public static void PostBlog(object blogd)
        {
            VideoFenvarexLib.Blog blog = (VideoFenvarexLib.Blog)blogd;
            VideoFenvarexLib.Video vid = VideoDB.GetUnpostedVid(blog.ID);
            if (vid != null)
            {
                if (vid.Keywords.Length == 0)
                {
                    List<string> kw = GetVideoKeywords(vid.YoutubeCode);
                    string jkw = "";
                    foreach (string word in kw)
                    {
                        // Each keyword is followed by ", ", so ["a","b"] becomes "a, b, ".
                        jkw += word + ", ";
                    }
                    vid.Keywords = jkw;
                }

                MakePost(vid, blog);
            }
        }

        /// <summary>
        /// Takes a boxed int video id, as a thread-pool callback would, and loads the video and its
        /// blog from VideoDB before posting.
        /// </summary>
        public static void MakePost(object videonum)
        {
            int videoid = (int)videonum;

            VideoFenvarexLib.Video vid = VideoDB.GetVideoFromID(videoid);

            if (vid.Keywords.Length == 0)
            {
                List<string> kw = GetVideoKeywords(vid.YoutubeCode);
                string jkw = "";
                foreach (string word in kw)
                {
                    jkw += word + ", ";
                }
                vid.Keywords = jkw;
            }
            VideoFenvarexLib.Blog blog = VideoDB.GetBlogFromVideoID(videoid);
            MakePost(vid, blog);

        }

        /// <summary>
        /// Posts according to blog.Type; any other type leaves link empty, and an empty link ends
        /// the method. An exception from any step is swallowed by the outer catch and ends the
        /// method, so later steps such as announcing are skipped.
        /// </summary>
        public static void MakePost(VideoFenvarexLib.Video vid, VideoFenvarexLib.Blog blog)
        {
            

             
            string link="";
        
            try
            {
                if (blog.Type == VideoFenvarexLib.Blogtype.Blogger)
                    link = VideoFenvarexLib.CreateBloggerPost(blog, vid);
                else if (blog.Type == VideoFenvarexLib.Blogtype.Wordpress)
                    link = VideoFenvarexLib.CreateWordPressPost(blog, vid);

                // A relative link, such as WordPress's "?p=42", is joined with the blog URL.
                if (!link.StartsWith("http:")) link = Functions.Functions.CombineUrl(blog.Url, link);

                if (!string.IsNullOrEmpty(link))
                {
                    // Marks the video posted; the WordPress path has already saved this once.
                    vid.Posted = true;
                    vid.PostedOn = DateTime.Now;
                    VideoDB.SaveVideo(vid);
                }
                else return; // nothing was posted, so there is nothing to ping or announce

                // The ping result is ignored.
                if (blog.PingSearch)
                    VideoFenvarexLib.PingGoogleBlogSearch(blog.Title, blog.Url);

                 string shortlink ="";
                    try
                    {
                        // ShortenURL returns "" when its request fails, so the short link can be
                        // empty; only an exception falls back to the full link.
                        shortlink= VideoFenvarexLib.ShortenURL(link);
                    }
                    catch
                    {
                        shortlink = link;
                    }

                 //post to twitter
                    //post the url with a possible 140char limit
                    if (!string.IsNullOrEmpty(blog.TwScreenName) && !string.IsNullOrEmpty(blog.TwUserID))
                    {
                        // Reached only when the blog has both a Twitter screen name and user id.
                        // The blog's access token pair is combined with the application's consumer
                        // key pair.
                        OAuthTokens tokens = new OAuthTokens();

                        tokens.AccessToken = blog.TwToken;
                        tokens.AccessTokenSecret = blog.TwTokenSecret;
                        tokens.ConsumerKey = Globals.TWITTER_CONSUMER_KEY;
                        tokens.ConsumerSecret = Globals.TWITTER_CONSUMER_SECRET;

                        string tweet = "";
                        // Keeps the tweet within 140 characters: a 150-character title with a
                        // 22-character link gives 150 + 1 + 22 > 140, so the title goes through
                        // GetWordInLimit(117) before the space and link are added.
                        if (vid.Title.Length + 1 + shortlink.Length > Globals.TWITTER_MAX_LENGTH)
                        {

                            int lengthavail = Globals.TWITTER_MAX_LENGTH - shortlink.Length - 1;
                            tweet = vid.Title.GetWordInLimit(lengthavail) + " " + shortlink;

                        }
                        else
                            tweet = vid.Title + " " + shortlink;
                        var response = TwitterStatus.Update(tokens, tweet);
                        // A failed update sets TwitterError and saves the blog, and posting still
                        // continues to Facebook.
                        if (response.Result != RequestResult.Success)
                        {
                            blog.TwitterError = true;
                            VideoDB.SaveBlog(blog, true);
                        }

                    }



                    // Posts to the page feed with the page token: the title, a newline, the
                    // description, a space and the short link. Any failure sets FacebookError and
                    // saves the blog.
                    if (!string.IsNullOrEmpty(blog.FBPageAccessToken))
                    {
                        var fb = new FacebookClient(blog.FBPageAccessToken);
                        try
                        {


                            fb.Post(blog.FBPageID + "/feed", new
                            {
                                message = vid.Title + Environment.NewLine + vid.Description + " " + shortlink
                            });

                        }
                        catch
                        {
                            blog.FacebookError = true;
                            VideoDB.SaveBlog(blog, true);
                        }
                    }
                    
            }
            catch
            {
                //any exception, simply move on

            }
            
        }

        /// <summary>
        /// Downloads the watch page and takes the text between the "keywords": " marker and the
        /// next "," sequence. It HTML-decodes that text and splits it on commas, dropping empty
        /// pieces. A page that cannot be read, or a marker that is not found, is found at
        /// position 0 or has no "," after it, gives an empty list: the callers run on pool
        /// threads, where an exception would end the process.
        /// </summary>
        public static List<string> GetVideoKeywords(string videoid)
        {
            string url = "https://www.youtube.com/watch?v=" + videoid.URLEncode();
            string data;
            try { data = GetWebPageData(url); }
            catch { return new List<string>(); }
            string strtosearch = "\"keywords\": \"";
            int ind = data.IndexOf(strtosearch);
            if (ind > 0)
            {
                int startind = ind + strtosearch.Length;
                int endind = data.IndexOf("\",", startind);
                if (endind < 0) return new List<string>();
                string retdata = data.Substring(startind, endind - startind);
                List<string> keywords = System.Web.HttpUtility.HtmlDecode(retdata).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                return keywords;
            }
            else
                return new List<string>();
        }

        /// <summary>
        /// Plain GET that returns the trimmed body. Unlike VideoFenvarexLib.GetWebPageData it does
        /// not catch network errors, so they reach the caller.
        /// </summary>
        public static string GetWebPageData(string strURL)
        {
            string strResult;
            HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(strURL);
            objRequest.Method = "GET";

            using (HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse())
            using (StreamReader objReader = new StreamReader(objResponse.GetResponseStream()))
            {
                strResult = objReader.ReadToEnd().Trim();
            }

            return strResult;
        }


    }
}
