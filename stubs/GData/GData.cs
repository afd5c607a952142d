/*
 * Stand-in for the Google GData client library (Google.GData.Client, Google.GData.YouTube,
 * Google.YouTube and Google.GData.Blogger), which no package registry serves. It holds only the
 * members the project calls. A query fetches the Atom document at its address, asking for
 * PageSize entries a page; with AutoPaging the feed's next link is followed while Entries is
 * walked. Blogger credentials are signed in through ClientLogin before the feed is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace Google.GData.Client
{
    public class FeedQuery
    {
        public FeedQuery()
        {
        }

        public FeedQuery(string uri)
        {
            Uri = new Uri(uri);
        }

        public Uri Uri { get; set; }
    }

    public class GDataCredentials
    {
        public GDataCredentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; }
        public string Password { get; }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public class AtomUri
    {
        public AtomUri(string content)
        {
            Content = content;
        }

        public string Content { get; }

        public override string ToString()
        {
            return Content;
        }
    }

    public class AtomLink
    {
        public string Rel { get; set; }
        public AtomUri HRef { get; set; }
    }

    public class AtomEntry
    {
        internal static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";

        public AtomTextConstruct Title { get; } = new AtomTextConstruct();
        public List<AtomLink> Links { get; } = new List<AtomLink>();

        public AtomUri AlternateUri
        {
            get { return Links.Where(l => l.Rel == "alternate").Select(l => l.HRef).FirstOrDefault(); }
        }

        protected internal virtual void Read(XElement entry)
        {
            Title.Text = (string)entry.Element(Atom + "title");
            foreach (XElement link in entry.Elements(Atom + "link"))
                Links.Add(new AtomLink { Rel = (string)link.Attribute("rel"), HRef = new AtomUri((string)link.Attribute("href")) });
        }
    }

    public class AtomFeed
    {
        public List<AtomEntry> Entries { get; } = new List<AtomEntry>();
    }

    /// <summary>
    /// Reads its pages only while Entries is walked, so each walk requests them again. An
    /// address that answers with a single entry gives a feed of that entry.
    /// </summary>
    public class Feed<T> where T : AtomEntry, new()
    {
        private readonly Uri first;
        private readonly bool autoPaging;
        private readonly Action<WebRequest> prepare;

        internal Feed(Uri uri, int pageSize, bool autoPaging, Action<WebRequest> prepare)
        {
            first = pageSize > 0 ? new Uri(uri + (uri.Query.Length > 0 ? "&" : "?") + "max-results=" + pageSize) : uri;
            this.autoPaging = autoPaging;
            this.prepare = prepare;
        }

        public IEnumerable<T> Entries
        {
            get
            {
                for (Uri page = first; page != null; )
                {
                    WebRequest request = WebRequest.Create(page);
                    prepare(request);
                    XElement root;
                    using (WebResponse response = request.GetResponse())
                        root = XElement.Load(response.GetResponseStream());

                    IEnumerable<XElement> entries = root.Name == AtomEntry.Atom + "entry" ? new[] { root } : root.Elements(AtomEntry.Atom + "entry");
                    foreach (XElement element in entries)
                    {
                        T entry = new T();
                        entry.Read(element);
                        yield return entry;
                    }

                    XElement next = root.Elements(AtomEntry.Atom + "link").FirstOrDefault(l => (string)l.Attribute("rel") == "next");
                    page = autoPaging && next != null ? new Uri((string)next.Attribute("href")) : null;
                }
            }
        }
    }
}

namespace Google.GData.YouTube
{
    public class YouTubeRequestSettings
    {
        public YouTubeRequestSettings(string applicationName, string developerKey)
        {
            ApplicationName = applicationName;
            DeveloperKey = developerKey;
        }

        public string ApplicationName { get; }
        public string DeveloperKey { get; }
        public int PageSize { get; set; }
        public bool AutoPaging { get; set; }
    }
}

namespace Google.YouTube
{
    using Google.GData.Client;
    using Google.GData.YouTube;

    public class YouTubeRequest
    {
        private readonly YouTubeRequestSettings settings;

        public YouTubeRequest(YouTubeRequestSettings settings)
        {
            this.settings = settings;
        }

        public Feed<T> Get<T>(FeedQuery query) where T : AtomEntry, new()
        {
            return new Feed<T>(query.Uri, settings.PageSize, settings.AutoPaging, request =>
            {
                request.Headers["X-GData-Client"] = settings.ApplicationName;
                request.Headers["X-GData-Key"] = "key=" + settings.DeveloperKey;
            });
        }
    }

    public class Video : AtomEntry
    {
        private static readonly XNamespace Media = "http://search.yahoo.com/mrss/";
        private static readonly XNamespace Yt = "http://gdata.youtube.com/schemas/2007";

        public Uri WatchPage { get; private set; }
        public string VideoId { get; private set; }
        public string Description { get; private set; }
        public string Keywords { get; private set; }

        protected internal override void Read(XElement entry)
        {
            base.Read(entry);
            WatchPage = new Uri(AlternateUri.Content);
            XElement group = entry.Element(Media + "group");
            VideoId = (string)group.Element(Yt + "videoid");
            Description = (string)group.Element(Media + "description");
            Keywords = (string)group.Element(Media + "keywords");
        }
    }
}

namespace Google.GData.Blogger
{
    using Google.GData.Client;

    public class BloggerService
    {
        private const string CLIENT_LOGIN = "https://www.google.com/accounts/ClientLogin";
        private readonly string applicationName;

        public BloggerService(string applicationName)
        {
            this.applicationName = applicationName;
        }

        public GDataCredentials Credentials { get; set; }

        /// <summary>
        /// Signs in with the credentials, then reads every page of the feed. A refused sign-in
        /// throws the WebException of its reply.
        /// </summary>
        public AtomFeed Query(FeedQuery query)
        {
            // Signs in again on every Query, where the GData library keeps the ClientLogin token
            // in the service and reuses it for later requests.
            string auth = ClientLogin();
            AtomFeed feed = new AtomFeed();
            // All next links are followed here, so the returned AtomFeed holds every entry,
            // whereas the library's Query returns only the first page and leaves the rest to its
            // next link.
            feed.Entries.AddRange(new Feed<AtomEntry>(query.Uri, 0, true,
                request => request.Headers["Authorization"] = "GoogleLogin auth=" + auth).Entries);
            return feed;
        }

        private string ClientLogin()
        {
            string form = "accountType=GOOGLE&service=blogger&Email=" + HttpUtility.UrlEncode(Credentials.Username)
                + "&Passwd=" + HttpUtility.UrlEncode(Credentials.Password) + "&source=" + HttpUtility.UrlEncode(applicationName);
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                string reply = client.UploadString(CLIENT_LOGIN, form);
                return reply.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("Auth=")).Substring(5);
            }
        }
    }
}
