/*
 * What the services stand-in knows, which a run or a test fills: the catalogue of videos and
 * channels and the pages that link to an address. Every answer is computed from it.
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
