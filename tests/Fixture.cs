using System;
using System.Linq;
using Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One services stand-in for the whole run, joined in once; each test gives it a new state.
    /// </summary>
    public static class Online
    {
        private static readonly Lazy<StandIn> service = new Lazy<StandIn>(() =>
        {
            StandIn standIn = new StandIn();
            standIn.Register();
            return standIn;
        });

        public static StandIn Start(State state)
        {
            service.Value.State = state;
            return service.Value;
        }

        public static string WordPressUrl
        {
            get { return service.Value.BaseUrl + "wordpress/myblog"; }
        }

        /// <summary>
        /// The catalogue with accounts: the Google account writer@example.com (password "pw")
        /// with a live Blogger blog 1001 and a deleted one, the WordPress blog "myblog" of editor
        /// (password "secret", category News), the Twitter user guitarfan (id 42), the Facebook app
        /// 555 (secret "appsecret") and the page 777 of the Facebook user fbuser, and the
        /// program's own API keys.
        /// </summary>
        public static State World()
        {
            State state = Catalogue();
            state.ApiKeys.Add(VideoJeeter.BloggerAPI.API_KEY);
            state.BitlyKeys.Add("YOUR_BITLY_API_KEY");
            state.GoogleAccounts.Add(new Account { Name = "writer@example.com", Password = "pw" });
            state.BloggerBlogs.Add(new Blog { Id = "1001", Owner = "writer@example.com", Name = "Guitar Notes", Url = "http://guitarnotes.blogspot.com/" });
            state.BloggerBlogs.Add(new Blog { Id = "1002", Owner = "writer@example.com", Name = "Gone", Url = "http://gone.blogspot.com/", Status = "DELETED" });
            state.WordPressBlogs.Add(new Blog { Id = "myblog", Owner = "editor", Password = "secret", Name = "My Blog", Categories = { "News" } });
            state.TwitterAccounts.Add(new Account { Id = "42", Name = "guitarfan" });
            state.FacebookApps.Add(new Account { Id = "555", Name = "Jeet App", Password = "appsecret" });
            state.FacebookPages.Add(new FacebookPage { Id = "777", Name = "Guitar Page", Owner = "fbuser" });
            return state;
        }

        /// <summary>
        /// Waits for work the program queued on the thread pool.
        /// </summary>
        public static void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                System.Threading.Thread.Sleep(100);
            }
            System.Threading.Thread.Sleep(300);
        }

        /// <summary>
        /// Sixty "guitar lesson" videos g01..g60 on the channel "teacher", the later ones newer and
        /// more viewed, and two piano videos: p1, older, more viewed and private, and p2.
        /// </summary>
        public static State Catalogue()
        {
            State state = new State();
            DateTime day = new DateTime(2020, 1, 1);
            state.Videos.AddRange(Enumerable.Range(1, 60).Select(n => new CatalogueVideo
            {
                Id = "g" + n.ToString("00"), Title = "guitar lesson " + n, Channel = "teacher", Tags = { "guitar", "guitar lesson" },
                Description = "Lesson " + n, Category = 10, Published = day.AddDays(n), Views = n * 10, Likes = n, Comments = 2 * n
            }));
            state.Videos.Add(new CatalogueVideo { Id = "p1", Title = "piano basics", Channel = "keys", Published = day, Views = 100, Private = true });
            state.Videos.Add(new CatalogueVideo { Id = "p2", Title = "piano scales", Channel = "keys", Published = day.AddDays(1), Views = 50, Likes = 5, Category = 27 });
            state.Channels.Add(new Channel { Name = "teacher", Subscribers = 1200, Views = 3400 });
            return state;
        }
    }
}
