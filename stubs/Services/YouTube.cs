/*
 * The services stand-in's video hosts: the YouTube Data API, the GData feeds, the YouTube results
 * and watch pages, the keyword tool, Google's results page and Yahoo's site explorer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Services
{
    public partial class StandIn
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Media = "http://search.yahoo.com/mrss/";
        private static readonly XNamespace Yt = "http://gdata.youtube.com/schemas/2007";
        private const int RESULTS_PAGE_SIZE = 20;

        private Reply GoogleApis(Call call)
        {
            switch (call.Path)
            {
                case "/youtube/v3/search": return ApiSearch(call);
                case "/youtube/v3/videos": return ApiVideos(call);
                case "/oauth2/v1/tokeninfo": return TokenInfo(call);
            }
            if (call.Path.StartsWith("/blogger/v3/"))
                return Blogger(call);
            return Reply.Error(404, "notFound");
        }

        private Reply ApiSearch(Call call)
        {
            IEnumerable<CatalogueVideo> found = State.Search(call["q"]);
            // Any order but date keeps the most-viewed-first order of State.Search, whereas the
            // Data API defaults to relevance; pageToken is ignored and no nextPageToken is
            // returned, so only the first page can be read.
            if (call["order"] == "date")
                found = found.OrderByDescending(v => v.Published);
            return Reply.Json(new
            {
                kind = "youtube#searchListResponse",
                items = found.Take(int.Parse(call["maxResults"] ?? "5")).Select(v => new
                {
                    id = new { kind = "youtube#video", videoId = v.Id },
                    snippet = new
                    {
                        publishedAt = v.Published.ToString("o"),
                        title = v.Title,
                        channelId = v.Channel,
                        thumbnails = new { @default = new { url = "https://i.ytimg.com/vi/" + v.Id + "/default.jpg" } }
                    }
                })
            });
        }

        private Reply ApiVideos(Call call)
        {
            string[] ids = (call["id"] ?? "").Split(',');
            bool statistics = (call["part"] ?? "").Contains("statistics");
            return Reply.Json(new
            {
                kind = "youtube#videoListResponse",
                items = ids.Select(id => State.Videos.FirstOrDefault(v => v.Id == id && !v.Private)).Where(v => v != null).Select(v =>
                {
                    // The snippet is returned whatever part asks for, and statistics only when
                    // part names it, whereas the Data API returns just the parts named.
                    JObject item = JObject.FromObject(new
                    {
                        id = v.Id,
                        snippet = new
                        {
                            publishedAt = v.Published.ToString("o"),
                            title = v.Title,
                            description = v.Description,
                            channelId = v.Channel,
                            channelTitle = v.Channel,
                            tags = v.Tags,
                            categoryId = v.Category.ToString()
                        }
                    });
                    if (statistics)
                        item["statistics"] = JObject.FromObject(new
                        {
                            viewCount = v.Views.ToString(),
                            likeCount = v.Likes.ToString(),
                            dislikeCount = v.Dislikes.ToString(),
                            favoriteCount = v.Favorites.ToString(),
                            commentCount = v.Comments.ToString()
                        });
                    return item;
                })
            });
        }

        private Reply GData(Call call)
        {
            string[] parts = call.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (call.Path == "/feeds/api/videos")
            {
                IEnumerable<CatalogueVideo> found = State.Search(call["q"]);
                return Feed(call, call["orderby"] == "published" ? found.OrderByDescending(v => v.Published) : found);
            }
            if (parts.Length == 4 && parts[2] == "videos")
            {
                CatalogueVideo video = State.Videos.FirstOrDefault(v => v.Id == parts[3] && !v.Private);
                return video == null ? Reply.Error(404, "Video not found") : Reply.Xml(Namespaced(Entry(video)));
            }
            Channel channel = parts.Length >= 4 && parts[2] == "users" ? State.Channels.FirstOrDefault(c => c.Name == parts[3]) : null;
            if (channel == null)
                return Reply.Error(404, "User not found");
            IEnumerable<CatalogueVideo> uploads = State.Videos.Where(v => v.Channel == channel.Name).OrderByDescending(v => v.Published);
            if (parts.Length == 5 && parts[4] == "uploads")
                return Feed(call, uploads);
            return Reply.Xml(Namespaced(new XElement(Atom + "entry",
                new XElement(Atom + "title", channel.Name),
                new XElement(Yt + "statistics",
                    new XAttribute("subscriberCount", channel.Subscribers),
                    new XAttribute("viewCount", channel.Views),
                    new XAttribute("totalUploadViews", uploads.Sum(v => v.Views))))));
        }

        /// <summary>
        /// One page of entries, from start-index (counted from 1) and max-results long, with a
        /// next link while entries remain.
        /// </summary>
        private Reply Feed(Call call, IEnumerable<CatalogueVideo> videos)
        {
            List<CatalogueVideo> list = videos.ToList();
            int start = int.Parse(call["start-index"] ?? "1");
            int max = int.Parse(call["max-results"] ?? "25");
            XElement feed = Namespaced(new XElement(Atom + "feed", new XElement(Atom + "title", "Videos")));
            if (start - 1 + max < list.Count)
            {
                var query = HttpUtility.ParseQueryString("");
                query.Add(call.Query);
                query["start-index"] = (start + max).ToString();
                query["max-results"] = max.ToString();
                feed.Add(new XElement(Atom + "link", new XAttribute("rel", "next"), new XAttribute("href", "http://" + call.Host + call.Path + "?" + query)));
            }
            feed.Add(list.Skip(start - 1).Take(max).Select(Entry));
            return Reply.Xml(feed);
        }

        private static XElement Entry(CatalogueVideo video)
        {
            return new XElement(Atom + "entry",
                new XElement(Atom + "id", "http://gdata.youtube.com/feeds/api/videos/" + video.Id),
                new XElement(Atom + "published", video.Published.ToString("o")),
                new XElement(Atom + "title", video.Title),
                new XElement(Atom + "link", new XAttribute("rel", "alternate"), new XAttribute("href", "http://www.youtube.com/watch?v=" + video.Id + "&feature=youtube_gdata")),
                new XElement(Atom + "author", new XElement(Atom + "name", video.Channel)),
                new XElement(Media + "group",
                    new XElement(Media + "description", video.Description),
                    new XElement(Media + "keywords", string.Join(", ", video.Tags)),
                    new XElement(Yt + "videoid", video.Id)),
                new XElement(Yt + "statistics", new XAttribute("viewCount", video.Views), new XAttribute("favoriteCount", video.Favorites)));
        }

        private static XElement Namespaced(XElement root)
        {
            root.Add(new XAttribute(XNamespace.Xmlns + "media", Media), new XAttribute(XNamespace.Xmlns + "yt", Yt));
            return root;
        }

        private Reply YouTube(Call call)
        {
            if (call.Path == "/results")
            {
                int page = int.Parse(call["page"] ?? "1");
                return Reply.Html(string.Concat(State.Search(call["search_query"]).Skip((page - 1) * RESULTS_PAGE_SIZE).Take(RESULTS_PAGE_SIZE)
                    .Select(v => "<div class=\"result-item *sr \"><h3><a href=\"/watch?v=" + v.Id + "\">" + WebUtility.HtmlEncode(v.Title) + "</a></h3></div>")));
            }
            CatalogueVideo video = call.Path == "/watch" ? State.Videos.FirstOrDefault(v => v.Id == call["v"]) : null;
            if (video != null)
                return Reply.Html("<script>var ytplayer = {\"args\": {\"video_id\": \"" + video.Id + "\", \"keywords\": \""
                    + WebUtility.HtmlEncode(string.Join(",", video.Tags)) + "\", \"title\": \"" + WebUtility.HtmlEncode(video.Title) + "\"}};</script>");
            return Reply.Error(404, "not found");
        }

        /// <summary>
        /// The catalogue's tags that hold the query, each with the videos that hold all its words
        /// (broad), have it as a tag (exact) or hold it as a phrase.
        /// </summary>
        private Reply KeywordTool(Call call)
        {
            string query = (call["query"] ?? "").ToLowerInvariant();
            // The keywords come from the catalogue's tags, and each count is a number of catalogue
            // videos rather than the search volumes the keyword tool reports.
            List<string> keywords = State.Videos.SelectMany(v => v.Tags).Select(t => t.ToLowerInvariant()).Where(t => t.Contains(query)).Distinct().ToList();
            return Reply.Json(new
            {
                keywords,
                count = keywords.Select(k => new
                {
                    broad = State.Search(k).Count(),
                    exact = State.Videos.Count(v => v.Tags.Any(t => t.Equals(k, StringComparison.OrdinalIgnoreCase))),
                    phrase = State.Videos.Count(v => v.Text.Contains(k))
                })
            });
        }

        /// <summary>
        /// A results page that shows the best matching catalogue video in a video box.
        /// </summary>
        private Reply GoogleSearch(Call call)
        {
            // Only one video box goes on the page and no ordinary results follow, unlike Google's
            // results page, which also lists web results.
            CatalogueVideo hit = State.Search(call["q"]).FirstOrDefault();
            string box = hit == null ? "" : "<div class=\"videobox\"><a href=\"http://www.youtube.com/watch?v=" + hit.Id + "\">" + WebUtility.HtmlEncode(hit.Title) + "</a></div>";
            return Reply.Html("<div id=\"res\">" + box + "<p>Results for " + WebUtility.HtmlEncode(call["q"]) + "</p></div>");
        }

        /// <summary>
        /// The count of pages that link to the address in p, and the pages themselves.
        /// </summary>
        private Reply SiteExplorer(Call call)
        {
            List<PageLink> links = State.Links.Where(l => l.Target == call["p"]).ToList();
            if (links.Count == 0)
                return Reply.Html("<p>We did not find results for " + WebUtility.HtmlEncode(call["p"]) + "</p>");
            return Reply.Html("<ol id=\"results-tab\"><li><span class=\"btn\">Inlinks (" + links.Count.ToString("#,0") + ")</span></li></ol><table id=\"result-list\">"
                + string.Concat(links.Select(l => "<tr><td class=\"info\"><a href=\"http://siteexplorer.search.yahoo.com/r/**" + HttpUtility.UrlEncode(l.Url) + "\">"
                    + WebUtility.HtmlEncode(l.Title) + "</a></td></tr>")) + "</table>");
        }
    }
}
