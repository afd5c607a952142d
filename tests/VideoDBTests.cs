/*
 * Tests VideoDB's store on its own: blog insert, update, lookup and delete together with their
 * keyword, channel and video rows, per-blog unposted-video queues and paging, the due lists driven
 * by schedule dates, and upgrading an old schema. The constructor calls Db.Reset before every
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoJeeter;
using Xunit;
using static VideoJeeter.VideoFenvarexLib;

namespace Tests
{
    public class VideoDBTests
    {
        public VideoDBTests()
        {
            Db.Reset();
        }

        [Fact]
        public void BlogStoreInsertsUpdatesByUrlAndDeletesWithItsRows()
        {
            Blog blog = Db.SaveBlog("http://a.example", Blogtype.Blogger);
            int id = VideoDB.GetNewestBlogID();
            Assert.Equal(id, blog.ID);
            // A new blog defaults to Immediate posting and auto update. Its NextSearchOn is
            // BEGIN_DATE, which makes it due at once.
            Assert.Equal(PostState.Immediate, blog.State);
            Assert.Equal(Blogtype.Blogger, blog.Type);
            Assert.True(blog.AutoUpdate);
            Assert.Equal(Blog.BEGIN_DATE, blog.NextSearchOn);

            blog.Title = "Renamed";
            blog.Keywords = new List<string> { "k1", "k2" };
            blog.Channels = new List<string> { "http://www.youtube.com/user/c1" };
            VideoDB.SaveBlog(blog, true);
            blog.Keywords = new List<string> { "k3" };
            // Saving with true a second time replaces the keyword list rather than adding to it,
            // so only "k3" remains and there is still one blog row.
            VideoDB.SaveBlog(blog, true);

            Assert.Equal(1, VideoDB.GetBlogCount());
            Assert.Equal("Renamed", VideoDB.GetBlog(id).Title);
            Assert.Equal(id, VideoDB.GetBlog("http://a.example").ID);
            Assert.Equal(new[] { "k3" }, VideoDB.GetBlogKeywords(id));
            Assert.Equal(new[] { "http://www.youtube.com/user/c1" }, VideoDB.GetBlogChannels(id));

            Db.SaveVideo(id, "x1");
            // Deleting the blog also removes its keywords, channels and videos, which leaves
            // GetVidMaxID at 0.
            VideoDB.DeleteBlog(id);
            Assert.Null(VideoDB.GetBlog(id));
            Assert.Equal(0, VideoDB.GetBlogCount());
            Assert.Empty(VideoDB.GetBlogKeywords(id));
            Assert.Empty(VideoDB.GetBlogChannels(id));
            Assert.Equal(0, VideoDB.GetVidMaxID(id));
        }

        [Fact]
        public void VideoStoreGivesUnpostedVideosInInsertOrder()
        {
            int a = Db.SaveBlog("http://a.example").ID;
            int b = Db.SaveBlog("http://b.example").ID;
            Video first = Db.SaveVideo(a, "x1");
            Video second = Db.SaveVideo(a, "x2");
            Db.SaveVideo(b, "y1");

            Assert.True(VideoDB.IsVideoExisting("x1", a));
            // Videos belong to a blog, so the same YouTube code is stored separately for another
            // blog.
            Assert.False(VideoDB.IsVideoExisting("x1", b));
            // The oldest unposted video comes first.
            Assert.Equal("x1", VideoDB.GetUnpostedVid(a).YoutubeCode);
            Assert.Equal(2, VideoDB.GetUnpostedVideoCount(a));
            Video shared = Db.SaveVideo(b, "x1");

            first.Posted = true;
            first.Title = "Posted one";
            // Saving by ID changes only that row. The copy of x1 under blog b stays unposted.
            VideoDB.SaveVideo(first);
            Assert.False(VideoDB.GetVideoFromID(shared.ID).Posted);
            Assert.Equal("http://b.example", VideoDB.GetBlogFromVideoID(shared.ID).Url);
            Assert.Equal("Posted one", VideoDB.GetVideoFromID(first.ID).Title);
            Assert.True(VideoDB.GetVideoFromID(first.ID).Posted);
            Assert.Equal(second.ID, VideoDB.GetUnpostedVid(a).ID);
            Assert.Equal(1, VideoDB.GetUnpostedVideoCount(a));
            Assert.Equal("http://a.example", VideoDB.GetBlogFromVideoID(second.ID).Url);
            // An unknown video ID gives null.
            Assert.Null(VideoDB.GetBlogFromVideoID(-1));
        }

        [Fact]
        public void UnpostedVideosArePagedNewestFirst()
        {
            int id = Db.SaveBlog("http://a.example").ID;
            int empty = Db.SaveBlog("http://b.example").ID;
            for (int n = 1; n <= 50; n++)
                Db.SaveVideo(id, "v" + n);
            int max = VideoDB.GetVidMaxID(id);

            List<Video> page1 = VideoDB.GetUnpostedVideos(id, 1, VideoDB.PAGE_SIZE);
            List<Video> page2 = VideoDB.GetUnpostedVideos(id, 2, VideoDB.PAGE_SIZE);
            List<Video> page3 = VideoDB.GetUnpostedVideos(id, 3, VideoDB.PAGE_SIZE);

            // Worked example: 50 videos in pages of 20 give IDs max down to max−19, then max−20
            // down to max−39, then the last 10.
            Assert.Equal(Enumerable.Range(max - 19, 20).Reverse(), page1.Select(v => v.ID));
            Assert.Equal(Enumerable.Range(max - 39, 20).Reverse(), page2.Select(v => v.ID));
            Assert.Equal(Enumerable.Range(max - 49, 10).Reverse(), page3.Select(v => v.ID));
            // A page past the end, or any page for a blog with no videos, gives null rather than
            // an empty list.
            Assert.Null(VideoDB.GetUnpostedVideos(id, 5, VideoDB.PAGE_SIZE));
            Assert.Null(VideoDB.GetUnpostedVideos(empty, 1, VideoDB.PAGE_SIZE));
        }

        [Fact]
        public void DueListsFollowTheScheduleDates()
        {
            Blog due = Db.SaveBlog("http://due.example");
            Blog off = Db.SaveBlog("http://off.example");
            off.AutoUpdate = false;
            off.DontAutoSearch = true;
            // Turning off AutoUpdate and setting DontAutoSearch keeps this blog out of both due
            // lists.
            VideoDB.SaveBlog(off, false);

            Assert.Equal(new[] { due.ID }, VideoDB.GetBlogsToSearchYoutube().Select(b => b.ID));
            Assert.Equal(new[] { due.ID }, VideoDB.GetBlogsToPostOn().Select(b => b.ID));

            DateTime later = DateTime.Now.AddHours(1);
            DateTime earlier = DateTime.Now.AddHours(-1);
            // Moving both next dates an hour ahead takes the blog off both lists. The last dates
            // are set only to check that they round-trip exactly.
            VideoDB.ChangeBlogNextSearchDate(due.ID, later);
            VideoDB.ChangeBlogNextUpdateDate(due.ID, later);
            VideoDB.ChangeBlogLastSearchDate(due.ID, earlier);
            VideoDB.ChangeBlogLastUpdateDate(due.ID, earlier);

            Assert.Empty(VideoDB.GetBlogsToSearchYoutube());
            Assert.Empty(VideoDB.GetBlogsToPostOn());
            Blog loaded = VideoDB.GetBlog(due.ID);
            Assert.Equal(later, loaded.NextSearchOn);
            Assert.Equal(later, loaded.NextUpdateOn);
            Assert.Equal(earlier, loaded.LastSearchOn);
            Assert.Equal(earlier, loaded.LastUpdatedOn);
        }

        [Fact]
        public void NewDatabaseIsAtTheCurrentVersion()
        {
            Assert.True(System.IO.File.Exists(Db.File));
            // A fresh database is created at Globals.DATABASE_VERSION with no blogs.
            Assert.Equal(Globals.DATABASE_VERSION, VideoDB.GetDatabaseVersion());
            Assert.Empty(VideoDB.GetBlogs());
        }

        [Fact]
        public void UpgradeTakesAVersion1DatabaseTo4Once()
        {
            Db.ResetToVersion1();
            // The raw insert fills only the version 1 columns.
            DBManager.ExecuteNonQuery("INSERT INTO blog (blogurl, title, autoupdate, pingSearch, isdraft, type, dontautosearch, fberror) "
                + "VALUES('http://old.example', 'Old', true, false, false, 'Wordpress', false, false)", null);
            Assert.Equal(1, VideoDB.GetDatabaseVersion());

            VideoDB.UpgradeDB();
            // The second upgrade changes nothing, and the version stays at 4.
            VideoDB.UpgradeDB();

            Assert.Equal(4, VideoDB.GetDatabaseVersion());
            Blog old = VideoDB.GetBlog("http://old.example");
            // Upgrading fills the newer columns with defaults: Continuous state, false flags and
            // empty strings.
            Assert.Equal(PostState.Continuous, old.State);
            Assert.False(old.HasCaptchaError);
            Assert.False(old.Disqualify);
            Assert.Equal("", old.Category);
            Assert.Equal("", old.FBPageID);
            Assert.Equal("", old.Refresh_Token);
            Assert.Equal("", old.SelfLink);
        }
    }
}
