/*
 * What the services stand-in knows, which a run or a test fills: the catalogue of videos and
 * channels, the pages that link to an address, the accounts, blogs and pages, the tokens it has
 * issued, and what has been posted, tweeted, pinged and shortened. Every answer is computed from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Services
{
    public class State
    {
        public List<CatalogueVideo> Videos = new List<CatalogueVideo>();
        public List<Channel> Channels = new List<Channel>();
        public List<PageLink> Links = new List<PageLink>();

        /// <summary>
        /// Google API keys that Blogger accepts.
        /// </summary>
        public List<string> ApiKeys = new List<string>();
        /// <summary>
        /// Google accounts (Name is the e-mail address), Twitter accounts (the first is the one
        /// signed in on the authorize page), Facebook apps (Password is the app secret).
        /// </summary>
        public List<Account> GoogleAccounts = new List<Account>();
        public List<Account> TwitterAccounts = new List<Account>();
        public List<Account> FacebookApps = new List<Account>();
        public List<FacebookPage> FacebookPages = new List<FacebookPage>();
        /// <summary>
        /// Blogger blogs, owned by a Google account, and WordPress blogs, at BaseUrl +
        /// "wordpress/" + Id and owned by their login.
        /// </summary>
        public List<Blog> BloggerBlogs = new List<Blog>();
        public List<Blog> WordPressBlogs = new List<Blog>();
        public List<Token> Tokens = new List<Token>();
        /// <summary>
        /// Blog posts, tweets, page posts and pings, each under its Site.
        /// </summary>
        public List<Post> Posts = new List<Post>();
        public List<string> BitlyKeys = new List<string>();
        public Dictionary<string, string> ShortLinks = new Dictionary<string, string>();
        /// <summary>
        /// Shorten calls allowed before the link shortener refuses with a rate-limit error.
        /// </summary>
        public int ShortenLimit = 1000;
        public int ShortenCalls;

        /// <summary>
        /// A new token that expires in the given seconds (already expired when negative), or
        /// never when 0.
        /// </summary>
        public Token Issue(string kind, string owner, int seconds = 0)
        {
            Token token = new Token { Kind = kind, Owner = owner };
            if (seconds != 0)
                token.Expires = DateTime.Now.AddSeconds(seconds);
            Tokens.Add(token);
            return token;
        }

        /// <summary>
        /// The unexpired token of that kind and value, or null.
        /// </summary>
        public Token Valid(string kind, string value)
        {
            return Tokens.FirstOrDefault(t => t.Kind == kind && t.Value == value && t.Expires > DateTime.Now);
        }

        /// <summary>
        /// The videos whose title, tags or description hold every word of the query, most viewed
        /// first.
        /// </summary>
        public IEnumerable<CatalogueVideo> Search(string query)
        {
            string[] words = (query ?? "").ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return Videos.Where(v => words.All(w => v.Text.Contains(w))).OrderByDescending(v => v.Views);
        }
    }

    public class CatalogueVideo
    {
        public string Id;
        public string Title;
        public string Description = "";
        public string Channel;
        public List<string> Tags = new List<string>();
        public int Category = 22;
        public DateTime Published = DateTime.Now;
        public long Views;
        public long Likes;
        public long Dislikes;
        public long Favorites;
        public long Comments;
        /// <summary>
        /// A private video still shows in search results, but its details are not given out.
        /// </summary>
        public bool Private;

        internal string Text
        {
            get { return (Title + " " + string.Join(" ", Tags) + " " + Description).ToLowerInvariant(); }
        }
    }

    public class Channel
    {
        public string Name;
        public long Subscribers;
        public long Views;
    }

    public class PageLink
    {
        public string Url;
        public string Title;
        public string Target;
    }
}

namespace Services
{
    public class Account
    {
        public string Id;
        public string Name;
        public string Password;
    }

    public class FacebookPage
    {
        public string Id;
        public string Name;
        public string Owner;
    }

    public class Blog
    {
        public string Id;
        public string Owner;
        public string Password;
        public string Name;
        public string Url;
        public string Status = "LIVE";
        public List<string> Categories = new List<string>();
    }

    public class Token
    {
        public string Kind;
        public string Value = Guid.NewGuid().ToString("N");
        public string Secret = Guid.NewGuid().ToString("N");
        public string Owner;
        public string Verifier;
        public DateTime Expires = DateTime.MaxValue;
    }

    public class Post
    {
        public string Site;
        public string Id;
        public string Title;
        public string Text;
        public List<string> Labels = new List<string>();
        public List<string> Tags = new List<string>();
        public bool Draft;
        public string Url;
    }
}
