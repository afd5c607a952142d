/*
 * Tests the posting side against the Online.World() services: creating Blogger and WordPress
 * posts, the WorkerPoster chain that pings, tweets a shortened link and posts to a Facebook page,
 * blog listings, WordPress login, link shortening, Twitter PIN sign-in and Google OAuth token
 * exchange. Each test gets fresh services and calls Db.Reset first. Tokens are issued with
 * online.State.Issue, checked with State.Valid, and every outgoing post is read back from
 * State.Posts, filtered by Site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Services;
using VideoJeeter;
using Xunit;
using Blog = VideoJeeter.VideoFenvarexLib.Blog;
using Video = VideoJeeter.VideoFenvarexLib.Video;

namespace Tests
{
    public class PostingTests
    {
        private readonly StandIn online = Online.Start(Online.World());

        public PostingTests()
        {
            // xUnit builds the class anew for each test, so this runs before every test.
            Db.Reset();
        }

        /// <summary>
        /// Builds a WordPress blog at Online.WordPressUrl with Twitter and Facebook page tokens
        /// issued by the services. It then saves the blog and reloads it, so each test works with
        /// the stored row and its ID.
        /// </summary>
        private Blog WordPressBlog()
        {
            Blog blog = Db.SaveBlog(Online.WordPressUrl);
            blog.Title = "My Blog";
            blog.PingSearch = true;
            blog.Note = "Enjoy";
            blog.TwScreenName = "guitarfan";
            blog.TwUserID = "42";
            Token tweets = online.State.Issue("twitter-access", "guitarfan");
            blog.TwToken = tweets.Value;
            blog.TwTokenSecret = tweets.Secret;
            blog.FBPageID = "777";
            blog.FBPageAccessToken = online.State.Issue("facebook-page", "777").Value;
            VideoDB.SaveBlog(blog, false);
            return VideoDB.GetBlog(blog.ID);
        }

        /// <summary>
        /// The site keys used here are the Blogger blog ID, "myblog" for WordPress, "ping",
        /// "twitter:" plus the screen name, and "facebook:" plus the page ID.
        /// </summary>
        private List<Post> Posts(string site)
        {
            return online.State.Posts.Where(p => p.Site == site).ToList();
        }

        [Fact]
        public void BloggerPostRefreshesAnExpiredTokenAndSavesIt()
        {
            // The third argument of -1 gives an access token that is already expired, so the post
            // can go through only after the refresh token is used.
            Token expired = online.State.Issue("google-access", "writer@example.com", -1);
            Token refresh = online.State.Issue("google-refresh", "writer@example.com");
            Blog blog = Db.SaveBlog("http://guitarnotes.blogspot.com/", VideoFenvarexLib.Blogtype.Blogger);
            blog.BlogID = "1001";
            blog.Access_Token = expired.Value;
            blog.Refresh_Token = refresh.Value;
            blog.IsDraft = true;
            blog.Note = "Enjoy";
            VideoDB.SaveBlog(blog, false);
            Video video = Db.SaveVideo(blog.ID, "g05");
            // The empty entry between the two commas is expected to be dropped from the labels,
            // which start with "Music" and then list the keywords.
            video.Keywords = "guitar,,lesson";

            string url = VideoFenvarexLib.CreateBloggerPost(VideoDB.GetBlog(blog.ID), video);

            Post post = Posts("1001").Single();
            Assert.Equal(post.Url, url);
            Assert.True(post.Draft);
            Assert.Equal(new[] { "Music", "guitar", "lesson" }, post.Labels);
            Assert.Contains("embed/g05", post.Text);
            // The body ends with the video's description paragraph, followed by the blog's Note
            // paragraph.
            Assert.EndsWith("<p>About g05</p><p>Enjoy</p>", post.Text);
            // The refreshed access token has to be written back to the stored blog, or the next
            // post would start again from the expired one.
            string saved = VideoDB.GetBlog(blog.ID).Access_Token;
            Assert.NotEqual(expired.Value, saved);
            Assert.NotNull(online.State.Valid("google-access", saved));
        }

        [Fact]
        public void WordPressPostCreatesTheCategoryAndMovesTheDates()
        {
            Blog blog = WordPressBlog();
            // Category and IsDraft are set only on the object, which is passed straight to
            // CreateWordPressPost. The category "Lessons" is expected to be created on the
            // WordPress blog.
            blog.Category = "Lessons";
            blog.IsDraft = true;
            Video video = Db.SaveVideo(blog.ID, "g05");
            video.Keywords = "guitar,lesson";
            DateTime before = DateTime.Now;

            string link = VideoFenvarexLib.CreateWordPressPost(blog, video);

            Post post = Posts("myblog").Single();
            // The returned link is relative, "/?p=" plus the new post ID.
            Assert.Equal("/?p=" + post.Id, link);
            Assert.True(post.Draft);
            Assert.Equal(new[] { "Lessons" }, post.Labels);
            Assert.Equal(new[] { "guitar", "lesson" }, post.Tags);
            Assert.Contains("Lessons", online.State.WordPressBlogs[0].Categories);
            Assert.True(VideoDB.GetVideoFromID(video.ID).Posted);
            Blog after = VideoDB.GetBlog(blog.ID);
            // NextUpdateOn is expected to be the posting time plus PostGap minutes. It is bounded
            // by the times taken before and after the call.
            Assert.InRange(after.NextUpdateOn, before.AddMinutes(blog.PostGap), DateTime.Now.AddMinutes(blog.PostGap));
            Assert.InRange(after.LastUpdatedOn, before, DateTime.Now);
        }

        [Fact]
        public void PostBlogPostsPingsShortensTweetsAndPostsToThePage()
        {
            Blog blog = WordPressBlog();
            // The title is 25 × 6 + 24 = 174 characters, long enough to exercise trimming the
            // tweet.
            string title = string.Join(" ", Enumerable.Repeat("lesson", 25));
            Video video = Db.SaveVideo(blog.ID, "g07", title);

            WorkerPoster.PostBlog(blog);

            Post post = Posts("myblog").Single();
            Assert.False(post.Draft);
            // Worked example: the stored keywords "guitar, guitar lesson, " split on commas alone
            // give "guitar", " guitar lesson" and " ". The leading spaces and the trailing entry
            // are kept.
            Assert.Equal(new[] { "guitar", " guitar lesson", " " }, post.Tags);
            Video saved = VideoDB.GetVideoFromID(video.ID);
            Assert.True(saved.Posted);
            Assert.Equal("guitar, guitar lesson, ", saved.Keywords);
            Assert.Equal(Online.WordPressUrl, Posts("ping").Single().Url);
            string shortLink = online.State.ShortLinks[Online.WordPressUrl + "/?p=" + post.Id];
            string tweet = Posts("twitter:guitarfan").Single().Text;
            Assert.True(tweet.Length <= Globals.TWITTER_MAX_LENGTH);
            // The tweet is the start of the title, cut to make room, then one space, then the
            // short link.
            Assert.Equal(title.Substring(0, tweet.Length - shortLink.Length - 1) + " " + shortLink, tweet);
            // The page post is the full title, a newline, the description, a space and the short
            // link.
            Assert.Equal(title + Environment.NewLine + "About g07 " + shortLink, Posts("facebook:777").Single().Text);
            Blog after = VideoDB.GetBlog(blog.ID);
            Assert.False(after.TwitterError);
            Assert.False(after.FacebookError);
        }

        [Fact]
        public void PostBlogGoesOnWithoutTheWatchPageAndAnnouncesNoFailedPost()
        {
            Blog blog = WordPressBlog();
            // "zz" has no watch page, so posting goes ahead with the fallback title "Video zz" and
            // the video is still marked posted.
            Video gone = Db.SaveVideo(blog.ID, "zz");

            WorkerPoster.PostBlog(blog);

            Assert.Equal("Video zz", Posts("myblog").Single().Title);
            Assert.True(VideoDB.GetVideoFromID(gone.ID).Posted);

            // After the password change WordPress refuses the post. The video stays unposted and
            // nothing new is announced, so each site keeps only the post from the first run.
            blog.Password = "changed";
            VideoDB.SaveBlog(blog, false);
            Video refused = Db.SaveVideo(blog.ID, "g08");
            WorkerPoster.PostBlog(blog);

            Assert.False(VideoDB.GetVideoFromID(refused.ID).Posted);
            Assert.Single(Posts("myblog"));
            Assert.Single(Posts("ping"));
            Assert.Single(Posts("twitter:guitarfan"));
            Assert.Single(Posts("facebook:777"));
        }

        [Fact]
        public void RefusedTweetAndPagePostAreFlaggedOnTheBlog()
        {
            Blog blog = WordPressBlog();
            // Both tokens are refused, yet the blog post itself still goes out, and each failure
            // is recorded as a flag on the blog.
            blog.TwToken = "revoked";
            blog.FBPageAccessToken = "revoked";
            VideoDB.SaveBlog(blog, false);
            Video video = Db.SaveVideo(blog.ID, "g07");

            // MakePost takes the video ID boxed as object.
            WorkerPoster.MakePost((object)video.ID);

            Assert.Single(Posts("myblog"));
            Blog after = VideoDB.GetBlog(blog.ID);
            Assert.True(after.TwitterError);
            Assert.True(after.FacebookError);
        }

        [Fact]
        public void BlogListsKeepLiveBloggerBlogsAndReadTheGDataFeed()
        {
            Token access = online.State.Issue("google-access", "writer@example.com", 600);
            // Only the live Blogger blog is listed, and it carries the access token that was
            // passed in.
            Blog live = BloggerAPI.GetBlogs("refresh", "code", access.Value).Single();
            Assert.Equal("1001", live.BlogID);
            Assert.Equal("Guitar Notes", live.Title);
            Assert.Equal(access.Value, live.Access_Token);

            List<Blog> feed = VideoFenvarexLib.GetBlogs("writer@example.com", "pw");
            // The GData feed lists every blog on the account, including the gone one, and builds
            // NewPostFeedUrl from blog ID 1001.
            Assert.Equal(new[] { "http://guitarnotes.blogspot.com/", "http://gone.blogspot.com/" }, feed.Select(b => b.Url));
            Assert.Equal("http://www.blogger.com/feeds/1001/posts/default", feed[0].NewPostFeedUrl);
            Assert.Throws<WebException>(() => VideoFenvarexLib.GetBlogs("writer@example.com", "wrong"));
        }

        [Fact]
        public void WordPressLoginPingAndShortLinks()
        {
            // The URL with a trailing slash and the one without are both accepted. A wrong
            // password raises exactly Exception, not a subclass.
            Assert.True(VideoFenvarexLib.TestWordpressBlog(Online.WordPressUrl + "/", "editor", "secret"));
            Assert.Throws<Exception>(() => VideoFenvarexLib.TestWordpressBlog(Online.WordPressUrl, "editor", "guess"));

            Assert.True(VideoFenvarexLib.PingGoogleBlogSearch("My Blog", "http://a.example"));
            Assert.Equal("My Blog", Posts("ping").Single().Title);

            string shortLink = VideoFenvarexLib.ShortenURL("http://a.example/?p=1");
            Assert.StartsWith("http://bit.ly/", shortLink);
            // Shortening the same URL twice gives the same link. Text that is not a URL is
            // returned as it is.
            Assert.Equal(shortLink, VideoFenvarexLib.ShortenURL("http://a.example/?p=1"));
            Assert.Equal("not a link", VideoFenvarexLib.ShortenURL("not a link"));
            // Setting the limit to the number of calls made so far makes the next shortening fail,
            // which returns an empty string.
            online.State.ShortenLimit = online.State.ShortenCalls;
            Assert.Equal("", VideoFenvarexLib.ShortenURL("http://a.example/?p=2"));
        }

        [Fact]
        public void TwitterPinSignInGivesTheAccountsTokens()
        {
            // The PIN is taken from the oauth_pin element of the authorize page, as a user would
            // read it.
            Twitterizer.OAuthTokenResponse request = Jeetwitter.GetRequestToken();
            string page = new WebClient().DownloadString(Jeetwitter.TWITTER_AUTHORIZE_URL + request.Token);
            string pin = Regex.Match(page, @"oauth_pin"">(\d+)<").Groups[1].Value;

            Twitterizer.OAuthTokenResponse access = Jeetwitter.GetAccessToken(request, pin);

            Assert.Equal("guitarfan", access.ScreenName);
            Assert.Equal(42, access.UserId);
            Assert.NotNull(online.State.Valid("twitter-access", access.Token));
            // The request token works only once, so a second exchange with it throws.
            Assert.Throws<WebException>(() => Jeetwitter.GetAccessToken(request, pin));
        }

        [Fact]
        public void OAuthCodeExchangeRefreshAndValidation()
        {
            Token code = online.State.Issue("google-code", "writer@example.com");

            // The code exchange returns a short-lived access token and gives the refresh token
            // through the out parameter.
            string access = BloggerAPI.GetShortAccessToken(code.Value, out string refresh);
            Assert.NotNull(online.State.Valid("google-access", access));
            // A token that is still valid comes back unchanged.
            Assert.Equal(access, BloggerAPI.GetValidAccessToken(access, refresh, code.Value));

            string renewed = BloggerAPI.GetRefreshAccessToken(refresh, code.Value);
            Assert.NotEqual(access, renewed);
            Assert.NotNull(online.State.Valid("google-access", renewed));

            // An invalid token is replaced by one obtained with the refresh token.
            string fromExpired = BloggerAPI.GetValidAccessToken("expired", refresh, code.Value);
            Assert.NotNull(online.State.Valid("google-access", fromExpired));
            // The code is spent after the first exchange, so a second exchange returns null.
            Assert.Null(BloggerAPI.GetShortAccessToken(code.Value, out refresh));
        }
    }
}
