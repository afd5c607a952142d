using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Services;
using VideoJeeter;
using VideojeetApp;
using Xunit;
using Blog = VideoJeeter.VideoFenvarexLib.Blog;

namespace Tests
{
    public class AppTests
    {
        private readonly StandIn online = Online.Start(Online.World());

        public AppTests()
        {
            // The first use of Db points XDG_CONFIG_HOME at the run's own temporary folder, so the
            // database deleted and recreated here lives there.
            Db.Reset();
        }

        /// <summary>
        /// Searches nested controls too. Single throws when no control, or more than one, has the
        /// name, and the cast throws on a different control type.
        /// </summary>
        private static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        private string ApprovedTwitterPin()
        {
            Token request = online.State.Tokens.Last(t => t.Kind == "twitter-request");
            string page = new WebClient().DownloadString(Jeetwitter.TWITTER_AUTHORIZE_URL + request.Value);
            return Regex.Match(page, @"oauth_pin"">(\d+)<").Groups[1].Value;
        }

        [Fact]
        public void StartUpgradesTheDatabaseAndRunsTheScheduler()
        {
            // A version-1 schema holding one blog whose nextUpdateOn is a day past, so the
            // scheduler sees it as due.
            Db.ResetToVersion1();
            DBManager.ExecuteNonQuery("INSERT INTO blog (blogurl, title, autoupdate, pingSearch, isdraft, type, dontautosearch, fberror, postgap, nextUpdateOn) "
                + "VALUES('http://due.example', 'Due', true, false, false, 'Wordpress', false, false, 30, @past)",
                new Dictionary<string, object> { { "past", DateTime.Now.AddDays(-1) } });

            // Runs the built program under mono as its own process. UseShellExecute is false, so
            // Kill below targets that process.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VideojeetApp.exe") + "\"") { UseShellExecute = false };
            using (Process app = Process.Start(start))
            {
                try
                {
                    // Passes once the program has upgraded the schema to version 4 and pushed the
                    // due blog's next update into the future. It throws TimeoutException after 60
                    // seconds.
                    Online.Until(() => VideoDB.GetDatabaseVersion() == 4 && VideoDB.GetBlog("http://due.example").NextUpdateOn > DateTime.Now);
                    Assert.False(app.HasExited);
                }
                finally
                {
                    // Runs even when an assertion fails, so the program is not left running.
                    app.Kill();
                }
            }
        }

        [Fact]
        public void MainWindowListsSavesKeywordsPagesAndPostsVideos()
        {
            Blog blog = Db.SaveBlog(Online.WordPressUrl);

            using (MainWindow window = new MainWindow())
            {
                window.Show();
                Assert.Equal(new[] { blog.Title + " - " + blog.Url }, Find<ListBox>(window, "blogsList").Items.Cast<string>());

                // A post after the window opened moved the schedule; saving keywords keeps it.
                DateTime posted = new DateTime(2026, 12, 1, 10, 0, 0);
                VideoDB.ChangeBlogLastUpdateDate(blog.ID, posted);
                VideoDB.ChangeBlogNextUpdateDate(blog.ID, posted.AddHours(1));
                // The blank line is dropped and " piano " is trimmed, leaving two keywords. Their
                // stored order is not fixed, so the assertion sorts them.
                Find<TextBox>(window, "keywordsBox").Lines = new[] { "guitar", "", " piano " };
                Find<TextBox>(window, "channelsBox").Lines = new[] { "http://www.youtube.com/user/teacher" };
                Find<Button>(window, "saveButton").PerformClick();
                Assert.Equal(new[] { "guitar", "piano" }, VideoDB.GetBlogKeywords(blog.ID).OrderBy(k => k));
                Assert.Equal(new[] { "http://www.youtube.com/user/teacher" }, VideoDB.GetBlogChannels(blog.ID));
                Blog saved = VideoDB.GetBlog(blog.ID);
                // Saving must not write back the dates the window loaded before they were changed
                // in the database.
                Assert.Equal(posted, saved.LastUpdatedOn);
                Assert.Equal(posted.AddHours(1), saved.NextUpdateOn);

                ListView videos = Find<ListView>(window, "videosList");
                Assert.Equal("Page 1 of 1, 0 unposted", Find<Label>(window, "pageLabel").Text);
                // Saved in order g01 to g25, so later codes get higher ids.
                for (int n = 1; n <= 25; n++)
                    Db.SaveVideo(blog.ID, "g" + n.ToString("00"));
                Find<Button>(window, "refreshButton").PerformClick();
                // 25 videos make two pages. The second page holds five, so the first holds the
                // other 20.
                Assert.Equal(VideoDB.PAGE_SIZE, videos.Items.Count);
                Assert.Equal("Page 1 of 2, 25 unposted", Find<Label>(window, "pageLabel").Text);
                Find<Button>(window, "nextButton").PerformClick();
                // The second page lists g05 down to g01, the oldest saved, with the newest first.
                Assert.Equal(new[] { "Video g05", "Video g04", "Video g03", "Video g02", "Video g01" }, videos.Items.Cast<ListViewItem>().Select(i => i.Text));

                // Selects g05. Posting runs in the background, so the test waits until the
                // unposted count falls from 25 to 24.
                videos.Items[0].Selected = true;
                Find<Button>(window, "postButton").PerformClick();
                Online.Until(() => VideoDB.GetUnpostedVideoCount(blog.ID) == 24);
                Assert.Equal("Video g05", online.State.Posts.Single(p => p.Site == "myblog").Title);

                // Deleting empties the list. GetBlog then gives null for the removed id.
                Find<Button>(window, "deleteButton").PerformClick();
                Assert.Empty(Find<ListBox>(window, "blogsList").Items);
                Assert.Null(VideoDB.GetBlog(blog.ID));
            }
        }

        [Fact]
        public void ConnectTwitterStoresTheTokensForTheRightPin()
        {
            Blog blog = Db.SaveBlog("http://a.example");
            using (ConnectTwitter form = new ConnectTwitter(blog))
            {
                try
                {
                    form.GetTwitterPin();
                }
                catch (Win32Exception)
                {
                    // Mono cannot open the system browser here; the user's part is done below.
                }
                string pin = ApprovedTwitterPin();

                // A wrong PIN opens a modal message box that blocks SubmitPin. This Windows Forms
                // timer ticks inside that box's message loop and closes every open form except
                // this one, so the call returns.
                Timer closeMessage = new Timer { Interval = 200 };
                closeMessage.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
                closeMessage.Start();
                form.SubmitPin("0000000");
                closeMessage.Stop();
                Assert.False(form.Result);

                form.SubmitPin(pin);
                Assert.True(form.Result);
            }
            Blog saved = VideoDB.GetBlog(blog.ID);
            Assert.Equal("guitarfan", saved.TwScreenName);
            Assert.Equal("42", saved.TwUserID);
            Assert.Equal(saved.TwTokenSecret, online.State.Valid("twitter-access", saved.TwToken).Secret);
        }

        [Fact]
        public void FacebookPageChoiceIsSavedOnTheBlog()
        {
            Blog blog = Db.SaveBlog("http://a.example");
            using (FBAppDetails form = new FBAppDetails(blog))
            {
                // The argument is the page token and page id joined by "||"; the two halves are
                // saved separately.
                form.SaveFBPgAcckTok("pagetoken||777");
                Assert.True(form.Result);
            }
            Blog saved = VideoDB.GetBlog(blog.ID);
            Assert.Equal("pagetoken", saved.FBPageAccessToken);
            Assert.Equal("777", saved.FBPageID);
        }

        [Fact]
        public void AccessTokenGetterTakesTheLoginSuccessTokenAndThePages()
        {
            // A short-lived user token, valid for 3600 seconds, for the program to exchange.
            Token shortToken = online.State.Issue("facebook-user", "fbuser", 3600);
            Blog blog = Db.SaveBlog("http://a.example");
            using (AccessTokenGetter getter = new AccessTokenGetter("555", "appsecret", blog))
            {
                // The browser control raises Navigated, as it does when the login redirects.
                WebBrowser content = (WebBrowser)typeof(AccessTokenGetter).GetField("content", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(getter);
                typeof(WebBrowser).GetMethod("OnNavigated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(content, new object[]
                {
                    new WebBrowserNavigatedEventArgs(new Uri("https://www.facebook.com/connect/login_success.html#access_token=" + shortToken.Value + "&expires_in=3600"))
                });

                Assert.True(getter.Result);
                // Each page name maps to the same "token||id" form that SaveFBPgAcckTok takes.
                string[] page = getter.Pages["Guitar Page"].Split(new[] { "||" }, StringSplitOptions.None);
                Assert.Equal("777", online.State.Valid("facebook-page", page[0]).Owner);
                Assert.Equal("777", page[1]);
            }
            // The blog object itself, not a reread copy, now holds a different token, still valid
            // for fbuser: the exchanged long-term one.
            Assert.NotEqual(shortToken.Value, blog.FacebookAccessToken);
            Assert.Equal("fbuser", online.State.Valid("facebook-user", blog.FacebookAccessToken).Owner);
        }

        [Fact]
        public void FacebookAppIdCheckAndLongTermToken()
        {
            // Only app 555 exists in World(), so 999 is refused.
            Assert.True(FBChap.IsAppIDValid("555"));
            Assert.False(FBChap.IsAppIDValid("999"));

            Token shortToken = online.State.Issue("facebook-user", "fbuser", 3600);
            string reply = FBChap.GetLongTermToken("555", "appsecret", shortToken.Value);
            // The reply is returned raw as a form-encoded string: a hex token and a numeric
            // expiry.
            Assert.Matches("^access_token=[0-9a-f]+&expires=[0-9]+$", reply);
            Assert.Throws<WebException>(() => FBChap.GetLongTermToken("555", "wrong", shortToken.Value));
        }

        [Fact]
        public void OauthExchangesTheCodeAndListsTheLiveBlogs()
        {
            Token code = online.State.Issue("google-code", "writer@example.com");
            using (Oauth form = new Oauth())
            {
                form.Show();
                Find<TextBox>(form, "codeBox").Text = code.Value;
                Find<Button>(form, "okButton").PerformClick();

                // Yes marks success, and Success_Token is the pasted code itself.
                Assert.Equal(DialogResult.Yes, form.DialogResult);
                Assert.Equal(code.Value, form.Success_Token);
                Assert.NotNull(online.State.Valid("google-refresh", form.Refresh_Token));
                // World() has blog 1001 and a deleted 1002. Single proves only the live one is
                // returned.
                Blog live = VideojeetApp.BloggerAPI.GetBlogs(form.Refresh_Token, form.Success_Token, form.Access_Token).Single();
                Assert.Equal("1001", live.BlogID);

                // The blog's own calls carry its token: a read, and a post with a JSON body.
                JObject mine = VideojeetApp.BloggerAPI.GetBloggerRequest("users/self/blogs", new Dictionary<string, string>(), live);
                Assert.Equal("1001", (string)mine["items"][0]["id"]);
                VideojeetApp.BloggerAPI.GetBloggerRequest("blogs/1001/posts", new Dictionary<string, string>(), live, JObject.FromObject(new { title = "From the app", content = "c" }));
                Assert.Equal("From the app", online.State.Posts.Single().Title);
            }
        }

        [Fact]
        public void CheckUpdateWritesTheUpdateFileAndStartsTheUpdater()
        {
            string folder = Path.Combine(Db.ConfigHome, "valtevia");
            new Updater(AppDomain.CurrentDomain.BaseDirectory).CheckUpdate();

            // A pipe-separated line of feed URL, current version and this process's id.
            Assert.Equal("URL=http://valtevia.com/appcasts/videojeet.xml|VERSION=2.1|PROCID=" + Process.GetCurrentProcess().Id,
                File.ReadAllText(Path.Combine(folder, "jeetupdate.txt")));
            // The updater is started separately and writes its own file later, so the test polls
            // for it.
            Online.Until(() => File.Exists(Path.Combine(folder, "appupdater.txt")));
            Assert.Contains("videojeet.xml for a version newer than 2.1", File.ReadAllText(Path.Combine(folder, "appupdater.txt")));
        }

        [Fact]
        public void DialogsOpenWithTheScreensTheyLookUp()
        {
            Blog blog = Db.SaveBlog("http://a.example");
            // Each dialog is shown and then disposed. Icon must have been set by then.
            foreach (Form form in new Form[] { new AddBlog(), new ConnectTwitter(blog), new FBAppDetails(blog) })
                using (form)
                {
                    form.Show();
                    Assert.NotNull(form.Icon);
                }

            // Reads the HTML screens copied beside the tests. The checks pin the element ids and
            // the window.external calls, such as SubmitPin, that the pages rely on.
            string Screen(string name) => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "screens", name));
            Assert.Contains("<title>addblog</title>", Screen("addblog/addblog.htm"));
            Assert.Contains("id=\"wordpress\"", Screen("addblog/addblog.htm"));
            Assert.Contains("id=\"blogname\"", Screen("addblog/wordpresspass.htm"));
            Assert.Contains("id=\"blogslist\"", Screen("addblog/bloglist.htm"));
            Assert.Contains("window.external.SubmitPin", Screen("connectw/step1.htm"));
            Assert.Contains("window.external.SaveFBApp", Screen("FBAppDetails/fbappdetails.htm"));
            Assert.Contains("id=\"pagelist\"", Screen("FBAppDetails/fbchoosepage.htm"));
        }

        [Fact]
        public void YoutuberReadsAPage()
        {
            Assert.Contains("\"keywords\": \"guitar,guitar lesson\"", new Youtuber().GetWebPageData("https://www.youtube.com/watch?v=g01"));
        }
    }
}
