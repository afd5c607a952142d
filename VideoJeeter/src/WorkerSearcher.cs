/*
 * Runs on thread-pool threads to collect videos for a blog. Each callback receives an object array
 * holding a search term and the Blog. The keyword callbacks query ParserTube and pass the results
 * to AddVideos, which stores new ones through VideoDB under a shared static lock. The date-ordered
 * keyword search and the channel search then record the search time and set the next search three
 * hours later, while the relevance search leaves those dates alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObroTro;
using Functions;
using Google.GData.Client;
using Google.YouTube;

namespace VideoJeeter
{
    public class WorkerSearcher
    {
        /// <summary>
        /// Maps category ids to their display names; some names, such as Comedy, appear under two
        /// ids.
        /// </summary>
        public readonly Dictionary<int, string> YT_CATEGORIES = new Dictionary<int, string>()
            {
                {1, "Film & Animation"},
                {2, "Autos & Vehicles"},
                {10, "Music"},
                {15, "Pets & Animals"},
                {17, "Sports"},
                {18, "Short Movies"},
                {19, "Travel & Events"},
                {20, "Gaming"},
                {21, "Videoblogging"},
                {22, "People & Blogs"},
                {23, "Comedy"},
                {24, "Entertainment"},
                {25, "News & Politics"},
                {26, "Howto & Style"},
                {27, "Education"},
                {28, "Science & Technology"},
                {29, "Nonprofits & Activism"},
                {30, "Movies"},
                {31, "Anime/Animation"},
                {32, "Action/Adventure"},
                {33, "Classics"},
                {34, "Comedy"},
                {35, "Documentary"},
                {36, "Drama"},
                {37, "Family"},
                {38, "Foreign"},
                {39, "Horror"},
                {40, "Sci-Fi/Fantasy"},
                {41, "Thriller"},
                {42, "Shorts"},
                {43, "Shows"},
                {44, "Trailers"},
             };

        public class VideoInfo
        {
            public string Rank;
            public string Title;
            public string URL;
            public int ViewCount;
            public int CommentCount;
            public int FavoriteCount;
            public decimal Rating;
            public DateTime Published;

            public string Keywords;
            public string Category;
            public string Description;

            public string Uploader;
            public int LikesCount;
            public int DislikesCount;

            public string VideoID;

            public string Thumbnail;

            public string ChannelID;
            public string ChannelTitle;


        };



        /// <summary>
        /// Shared by all worker threads so that the existence check and the save in AddVideos
        /// happen as one step. Without it, two keyword jobs for the same blog could both find a
        /// video missing and store it twice.
        /// </summary>
        static Object lockobj = new Object();

        /// <summary>
        /// Expects datain as { keyword, Blog } and asks ParserTube for the keyword's videos in date
        /// order. A failure inside AddVideos is swallowed, so the search dates are still moved.
        /// </summary>
        public static void SearchYoutube(object datain)
        {


            object[] data = (object[])datain;
            string keyword = data[0].ToString();
            VideoFenvarexLib.Blog blog = (VideoFenvarexLib.Blog)data[1];

            ParserTube pt = new ParserTube();
            List<ParserTube.VideoInfo> videos = pt.GetTopVideosForKeyword(keyword, "date");
            try
            {
                if (videos != null)
                {
                    AddVideos(videos, blog);
                }
            }
            catch
            {

            }

            // Search dates are set even when nothing was found: a search at 09:00 sets
            // NextSearchOn to 12:00. Every keyword job for the blog writes these same two dates.
            blog.LastSearchOn = DateTime.Now;
            VideoDB.ChangeBlogLastSearchDate(blog.ID, blog.LastSearchOn);
            blog.NextSearchOn = DateTime.Now.AddHours(Globals.SEARCH_GAP);
            VideoDB.ChangeBlogNextSearchDate(blog.ID, blog.NextSearchOn);
        }

        /// <summary>
        /// Same as SearchYoutube but ordered by relevance, and it does not change the blog's search
        /// dates.
        /// </summary>
        public static void SearchYoutubeTop(object datain)
        {
            object[] data = (object[])datain;
            string keyword = data[0].ToString();
            VideoFenvarexLib.Blog blog = (VideoFenvarexLib.Blog)data[1];

            ParserTube pt = new ParserTube();
            List<ParserTube.VideoInfo> videos = pt.GetTopVideosForKeyword(keyword,"relevance");
            try
            {
                if (videos != null)
                {
                    AddVideos(videos, blog);
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Expects { uploader, Blog }, fetches the uploader's feed through ParserTube, stores its
        /// new videos through AddVideos, then moves the blog's search dates the same way
        /// SearchYoutube does.
        /// </summary>
        public static void SearchChannels(object datain)
        {
            object[] data = (object[])datain;
            string uploader = data[0].ToString();
            VideoFenvarexLib.Blog blog = (VideoFenvarexLib.Blog)data[1];

            ParserTube pt = new ParserTube();
            Feed<Video> videos = pt.GetUploaderVideos(uploader);
            try
            {
                AddVideos(videos.Entries.Select(v => new ParserTube.VideoInfo() { VideoID = v.VideoId, Title = v.Title.Text, Description = v.Description, Keywords = v.Keywords }).ToList(), blog);
            }
            catch
            {

            }

            blog.LastSearchOn = DateTime.Now;
            VideoDB.ChangeBlogLastSearchDate(blog.ID, blog.LastSearchOn);
            blog.NextSearchOn = DateTime.Now.AddHours(Globals.SEARCH_GAP);
            VideoDB.ChangeBlogNextSearchDate(blog.ID, blog.NextSearchOn);

        }


        /// <summary>
        /// Turns each ParserTube result into an unposted Video for the blog. It stops at the first
        /// video already stored for this blog, and after 100 new videos have been handled; videos
        /// dropped by the Disqualify filter still count toward the 100. For example, if the fifth
        /// result is already stored, only the first four are considered.
        /// </summary>
        public static void AddVideos(List<ParserTube.VideoInfo> videos, VideoFenvarexLib.Blog blog)
        {
           
            int ind = 0;
            foreach (ParserTube.VideoInfo video in videos)
            {
                VideoFenvarexLib.Video newvideo = new VideoFenvarexLib.Video();
                newvideo.BlogID = blog.ID;
                newvideo.CollectedOn = DateTime.Now;
                newvideo.Description = video.Description;
                // Keywords are passed through GetWordInLimit(255) before storing.
                newvideo.Keywords = video.Keywords.GetWordInLimit(255);
                newvideo.Posted = false;
                newvideo.Thumbnail = video.Thumbnail;
                newvideo.Title = video.Title;
                newvideo.YoutubeCode = video.VideoID;
                newvideo.Url = "http://youtube.com/watch?v=" + newvideo.YoutubeCode;

                lock (lockobj)
                {
                    if (!VideoDB.IsVideoExisting(newvideo.YoutubeCode, blog.ID))
                    {
                        //saving...check for disqualifying content
                        if (newvideo.Description == null)
                            newvideo.Description = "";
                        // With Disqualify set, a description containing "http" anywhere keeps the
                        // video out; without it, every new video is saved.
                        if ((blog.Disqualify) &&
                            (!newvideo.Description.Contains("http") && !newvideo.Description.Contains("https")))
                        {
                            VideoDB.SaveVideo(newvideo);
                        }
                        else if (!blog.Disqualify)
                        {
                            VideoDB.SaveVideo(newvideo);
                        }

                    }
                    else
                        break;
                    ind++;
                    if (ind >= 100)
                        break;
                }
            }
        }

    }
}
