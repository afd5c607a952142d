/*
 * Tests the search side: a Supervisor tick, WorkerSearcher's keyword, top and channel searches
 * that store found videos in VideoDB and move the blog's search dates, and the searches queued by
 * VideoFenvarexLib. Each test starts the Online.World() services and calls Db.Reset. Background
 * work is awaited by polling with Online.Until.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObroTro;
using Services;
using VideoJeeter;
using Xunit;
using Blog = VideoJeeter.VideoFenvarexLib.Blog;

namespace Tests
{
    public class SearchTests
    {
        private readonly StandIn online = Online.Start(Online.World());

        public SearchTests()
        {
            Db.Reset();
        }

        /// <summary>
        /// With no channel, Channels is set to an empty list rather than null. Saving with true
        /// matches how VideoDBTests stores keyword and channel lists.
        /// </summary>
        private static Blog BlogWith(string url, string keyword, string channel = null)
        {
            Blog blog = Db.SaveBlog(url);
            blog.Keywords = new List<string> { keyword };
            blog.Channels = channel == null ? new List<string>() : new List<string> { channel };
            VideoDB.SaveBlog(blog, true);
            return blog;
        }

        [Fact]
        public void SupervisorTickQueuesDueSearchesAndPosting()
        {
            Blog blog = BlogWith("http://due.example", "piano", "http://www.youtube.com/user/teacher");
            DateTime before = DateTime.Now;

            new Supervisor().Start();

            // The wait ends only once the next search is over two hours away and both the piano
            // keyword result p2 and the channel upload g60 are stored.
            Online.Until(() => VideoDB.GetBlog(blog.ID).NextSearchOn > before.AddHours(2)
                && VideoDB.IsVideoExisting("p2", blog.ID) && VideoDB.IsVideoExisting("g60", blog.ID));
            Blog after = VideoDB.GetBlog(blog.ID);
            // The same tick also scheduled posting, pushing NextUpdateOn out by PostGap minutes.
            Assert.InRange(after.NextUpdateOn, before.AddMinutes(blog.PostGap), DateTime.Now.AddMinutes(blog.PostGap));
            Assert.InRange(after.LastSearchOn, before, DateTime.Now);
        }

        [Fact]
        public void KeywordSearchStoresNewestFirstAndMovesSearchDates()
        {
            Blog blog = Db.SaveBlog("http://a.example");
            DateTime before = DateTime.Now;

            // Arguments arrive as an object array of keyword and blog.
            WorkerSearcher.SearchYoutube(new object[] { "guitar lesson", blog });

            Assert.Equal(ParserTube.PAGESIZE, VideoDB.GetUnpostedVideoCount(blog.ID));
            VideoFenvarexLib.Video first = VideoDB.GetUnpostedVid(blog.ID);
            Assert.Equal("g60", first.YoutubeCode);
            Assert.Equal("http://youtube.com/watch?v=g60", first.Url);
            Blog after = VideoDB.GetBlog(blog.ID);
            // A keyword search moves the next search three hours past the time of the call.
            Assert.InRange(after.NextSearchOn, before.AddHours(3), DateTime.Now.AddHours(3));
            Assert.InRange(after.LastSearchOn, before, DateTime.Now);
        }

        [Fact]
        public void AddVideosStopsAtAStoredVideoCapsAt100AndDisqualifiesLinks()
        {
            Blog known = Db.SaveBlog("http://known.example");
            Db.SaveVideo(known.ID, "g58");
            WorkerSearcher.SearchYoutube(new object[] { "guitar lesson", known });
            // Newest first, g60 and g59 are stored before the search hits the already stored g58
            // and stops. Reversing the newest-ID-first page lists them in insert order.
            Assert.Equal(new[] { "g58", "g60", "g59" }, VideoDB.GetUnpostedVideos(known.ID, 1, VideoDB.PAGE_SIZE).Select(v => v.YoutubeCode).Reverse());

            Blog many = Db.SaveBlog("http://many.example");
            // Of 120 candidates only the first 100 are stored.
            WorkerSearcher.AddVideos(Enumerable.Range(1, 120).Select(n => new ParserTube.VideoInfo { VideoID = "n" + n, Title = "n" }).ToList(), many);
            Assert.Equal(100, VideoDB.GetUnpostedVideoCount(many.ID));

            Blog strict = Db.SaveBlog("http://strict.example");
            // With Disqualify set, a video whose description contains a link is left out.
            strict.Disqualify = true;
            WorkerSearcher.AddVideos(new List<ParserTube.VideoInfo>
            {
                new ParserTube.VideoInfo { VideoID = "d1", Title = "ad", Description = "buy at http://shop.example" },
                new ParserTube.VideoInfo { VideoID = "d2", Title = "clean", Description = "no links" }
            }, strict);
            Assert.False(VideoDB.IsVideoExisting("d1", strict.ID));
            Assert.True(VideoDB.IsVideoExisting("d2", strict.ID));
        }

        [Fact]
        public void TopSearchStoresByRelevanceAndKeepsSearchDates()
        {
            Blog blog = Db.SaveBlog("http://a.example");

            WorkerSearcher.SearchYoutubeTop(new object[] { "piano", blog });

            // Top search keeps relevance order, so p1 is the oldest stored video.
            Assert.Equal("p1", VideoDB.GetUnpostedVid(blog.ID).YoutubeCode);
            Assert.Equal(2, VideoDB.GetUnpostedVideoCount(blog.ID));
            // Unlike the keyword search, a top search leaves NextSearchOn at BEGIN_DATE.
            Assert.Equal(Blog.BEGIN_DATE, VideoDB.GetBlog(blog.ID).NextSearchOn);
        }

        [Fact]
        public void ChannelSearchStoresTheUploadsAndMovesSearchDates()
        {
            Blog blog = Db.SaveBlog("http://a.example");

            WorkerSearcher.SearchChannels(new object[] { "teacher", blog });

            VideoFenvarexLib.Video first = VideoDB.GetUnpostedVid(blog.ID);
            Assert.Equal("g60", first.YoutubeCode);
            Assert.Equal("guitar lesson 60", first.Title);
            // The stored keywords are the video's tags joined with ", ".
            Assert.Equal("guitar, guitar lesson", first.Keywords);
            Assert.Equal(ParserTube.PAGESIZE, VideoDB.GetUnpostedVideoCount(blog.ID));
            Assert.True(VideoDB.GetBlog(blog.ID).NextSearchOn > DateTime.Now.AddHours(2));
        }

        [Fact]
        public void SearchesQueuedFromTheLibraryStoreTheirVideos()
        {
            Blog blog = BlogWith("http://a.example", "piano", "http://www.youtube.com/user/teacher");
            VideoFenvarexLib.SearchForBlogUpdates(blog);
            // 52 is the two piano videos plus one ParserTube.PAGESIZE page of teacher's uploads,
            // so both queued searches must have finished.
            Online.Until(() => VideoDB.GetUnpostedVideoCount(blog.ID) == 52 && VideoDB.GetBlog(blog.ID).NextSearchOn > DateTime.Now);

            Blog top = BlogWith("http://b.example", "piano");
            VideoFenvarexLib.SearchForTopVids(top);
            Online.Until(() => VideoDB.GetUnpostedVideoCount(top.ID) == 2);
            Assert.Equal("p1", VideoDB.GetUnpostedVid(top.ID).YoutubeCode);
        }
    }
}
