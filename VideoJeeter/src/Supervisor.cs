/*
 * Drives the whole program from one timer. Each tick queues video searches for blogs due a search
 * and one posting job for each blog due a post, all on a thread pool capped at four threads.
 * Search and posting jobs run independently, so a post made in a tick may not yet see videos found
 * in the same tick.
 */
using System;
using System.Collections.Generic;
using Functions;
using System.Threading;
using ObroTro;
namespace VideoJeeter
{
    public class Supervisor
    {
        private const int INTERVAL_CHECK_MINS = 20;
        private const int THREAD_POOL_SIZE = 4;

        /// <summary>
        /// Kept as a field so the timer stays referenced and keeps firing for the life of the
        /// Supervisor.
        /// </summary>
        Timer TaskTimer;

        public void Start()
        {
            // Caps both worker and I/O threads at four, so queued searches and posts wait for a
            // free thread instead of all running at once.
            ThreadPool.SetMaxThreads(THREAD_POOL_SIZE, THREAD_POOL_SIZE);
            // A due time of 0 runs the first tick at once, and the period is 20 × 60 × 1000 =
            // 1,200,000 ms. Ticks are not serialized, so a slow tick can overlap the next one.
            TaskTimer = new Timer(AssignAllTasks, null, 0, INTERVAL_CHECK_MINS * 60 * 1000);
        }

        void AssignAllTasks(object nothing)
        {
            AssignYouTubeSearch();

            AssignPosting();

        }

        void AssignYouTubeSearch()
        {
            List<VideoFenvarexLib.Blog> blogstosearch = VideoDB.GetBlogsToSearchYoutube();

            foreach (VideoFenvarexLib.Blog blog in blogstosearch)
            {

                #region Normal Keyword Search
                List<string> searchkeywords = VideoDB.GetBlogKeywords(blog.ID);
                foreach (string keyword in searchkeywords)
                {
                    object[] data = { keyword, blog };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchYoutube), data);
                }
                #endregion

                #region Channel Search

                List<string> searchchannels = VideoDB.GetBlogChannels(blog.ID);
                foreach (string channel in searchchannels)
                {
                    string[] channelsplit = channel.TrimEnd('/').Split('/');
                    string uploader = channelsplit[channelsplit.Length - 1];
                    object[] data = { uploader, blog };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchChannels), data);
                }
                #endregion
            }
        }

        void AssignPosting()
        {
            List<VideoFenvarexLib.Blog> blogstopost = VideoDB.GetBlogsToPostOn();
            foreach (VideoFenvarexLib.Blog blog in blogstopost)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerPoster.PostBlog), blog);
                // The next due time is set as soon as the job is queued, not when the post
                // finishes, so the blog's schedule moves forward even if posting fails.
                blog.NextUpdateOn = DateTime.Now.AddMinutes(blog.PostGap);
                VideoDB.ChangeBlogNextUpdateDate(blog.ID, blog.NextUpdateOn);
            }
        }

    }
}
