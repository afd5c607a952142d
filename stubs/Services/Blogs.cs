/*
 * The services stand-in's blog hosts: Google sign-in (OAuth 2.0 tokens and ClientLogin), the
 * Blogger API and its GData blog list, WordPress blogs over XML-RPC, the blog search ping and the
 * link shortener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JoeBlogs;
using Newtonsoft.Json.Linq;

namespace Services
{
    public partial class StandIn
    {
        private const int TOKEN_SECONDS = 3600;

        /// <summary>
        /// Exchanges an authorization code once for an access and a refresh token, and a refresh
        /// token for a new access token.
        /// </summary>
        private Reply OAuthToken(Call call)
        {
            if (call.Path != "/o/oauth2/token")
                return Reply.Error(404, "not found");
            // Neither grant checks client_id, client_secret or redirect_uri, which Google's token
            // endpoint requires.
            if (call["grant_type"] == "authorization_code")
            {
                Token code = State.Valid("google-code", call["code"]);
                if (code == null)
                    return Reply.Error(400, "invalid_grant");
                State.Tokens.Remove(code);
                return Reply.Json(new
                {
                    access_token = State.Issue("google-access", code.Owner, TOKEN_SECONDS).Value,
                    refresh_token = State.Issue("google-refresh", code.Owner).Value,
                    expires_in = TOKEN_SECONDS,
                    token_type = "Bearer"
                });
            }
            Token refresh = State.Valid("google-refresh", call["refresh_token"]);
            // Any grant_type other than these two is answered invalid_grant here, where OAuth 2.0
            // names that case unsupported_grant_type.
            if (call["grant_type"] != "refresh_token" || refresh == null)
                return Reply.Error(400, "invalid_grant");
            return Reply.Json(new { access_token = State.Issue("google-access", refresh.Owner, TOKEN_SECONDS).Value, expires_in = TOKEN_SECONDS, token_type = "Bearer" });
        }

        private Reply TokenInfo(Call call)
        {
            Token access = State.Valid("google-access", call["access_token"]);
            if (access == null)
                return Reply.Error(400, "invalid_token");
            // audience and scope are fixed here, not taken from the token's grant as Google's
            // tokeninfo does.
            return Reply.Json(new { audience = "client", scope = "https://www.googleapis.com/auth/blogger", expires_in = (int)(access.Expires - DateTime.Now).TotalSeconds });
        }

        /// <summary>
        /// The signed-in account's blogs, and new posts on them; the API key and the access
        /// token are checked first.
        /// </summary>
        private Reply Blogger(Call call)
        {
            // The API key is required on every call here, though Google's APIs accept an OAuth
            // access token without one.
            if (!State.ApiKeys.Contains(call["key"]))
                return Reply.Error(400, "keyInvalid");
            Token access = State.Valid("google-access", call["access_token"]);
            if (access == null)
                return Reply.Error(401, "authError");
            if (call.Path == "/blogger/v3/users/self/blogs")
                return Reply.Json(new
                {
                    kind = "blogger#blogList",
                    items = State.BloggerBlogs.Where(b => b.Owner == access.Owner).Select(b => new
                    {
                        kind = "blogger#blog", id = b.Id, name = b.Name, url = b.Url, selfLink = "https://www.googleapis.com/blogger/v3/blogs/" + b.Id, status = b.Status
                    })
                });

            string[] parts = call.Path.Split('/');
            // Beyond the blog list, only a POST to /blogger/v3/blogs/{id}/posts is served (six
            // parts after splitting on '/', the first empty); any other Blogger path gets 404.
            Blog blog = parts.Length == 6 && parts[5] == "posts" && call.Method == "POST" ? State.BloggerBlogs.FirstOrDefault(b => b.Id == parts[4]) : null;
            if (blog == null)
                return Reply.Error(404, "notFound");
            if (blog.Owner != access.Owner)
                return Reply.Error(403, "forbidden");
            JObject body = JObject.Parse(call.Body);
            Post post = new Post
            {
                Site = blog.Id, Id = (State.Posts.Count + 1).ToString(), Title = (string)body["title"], Text = (string)body["content"],
                Labels = body["labels"]?.ToObject<List<string>>() ?? new List<string>(), Draft = call["isDraft"] == "true"
            };
            post.Url = blog.Url.TrimEnd('/') + "/" + DateTime.Now.ToString("yyyy/MM") + "/post-" + post.Id + ".html";
            State.Posts.Add(post);
            return Reply.Json(new { kind = "blogger#post", id = post.Id, url = post.Url, title = post.Title, status = post.Draft ? "DRAFT" : "LIVE" });
        }

        private Reply ClientLogin(Call call)
        {
            Account account = State.GoogleAccounts.FirstOrDefault(a => a.Name == call["Email"] && a.Password == call["Passwd"]);
            if (account == null)
                return new Reply { Status = 403, Type = "text/plain", Body = "Error=BadAuthentication" };
            string auth = State.Issue("gdata-auth", account.Name).Value;
            // All three lines carry the same token, where ClientLogin gives distinct SID, LSID and
            // Auth values.
            return Reply.Text("SID=" + auth + "\nLSID=" + auth + "\nAuth=" + auth);
        }

        /// <summary>
        /// The blog list of the account signed in through ClientLogin, with each blog's post link.
        /// </summary>
        private Reply BloggerFeed(Call call)
        {
            Token auth = State.Valid("gdata-auth", (call.Headers["Authorization"] ?? "").Replace("GoogleLogin auth=", ""));
            if (call.Path != "/feeds/default/blogs" || auth == null)
                return new Reply { Status = 401, Type = "text/plain", Body = "Token invalid" };
            return Reply.Xml(new XElement(Atom + "feed", new XElement(Atom + "title", auth.Owner + "'s Blogs"),
                State.BloggerBlogs.Where(b => b.Owner == auth.Owner).Select(b => new XElement(Atom + "entry",
                    new XElement(Atom + "title", b.Name),
                    new XElement(Atom + "link", new XAttribute("rel", "alternate"), new XAttribute("href", b.Url)),
                    new XElement(Atom + "link", new XAttribute("rel", "http://schemas.google.com/g/2005#post"),
                        new XAttribute("href", "http://www.blogger.com/feeds/" + b.Id + "/posts/default"))))));
        }

        /// <summary>
        /// XML-RPC at /wordpress/name/xmlrpc.php: authors, categories, a new category and a new
        /// post, each after the login is checked.
        /// </summary>
        private Reply WordPress(Call call)
        {
            string[] parts = call.Path.Trim('/').Split('/');
            Blog blog = State.WordPressBlogs.FirstOrDefault(b => b.Id == parts[0]);
            if (blog == null || parts.Length != 2 || parts[1] != "xmlrpc.php")
                return Reply.Error(404, "not found");
            XElement request = XElement.Parse(call.Body);
            List<object> args = request.Element("params").Elements("param").Select(p => XmlRpc.Parse(p.Element("value"))).ToList();
            if ((string)args[1] != blog.Owner || (string)args[2] != blog.Password)
                return Reply.Xml(XmlRpc.Fault(403, "Incorrect username or password."), "text/xml");

            object result;
            switch (request.Element("methodName").Value)
            {
                case "wp.getAuthors":
                    // Only the blog's owner is listed as an author, with user_id 1.
                    result = new List<object> { new Dictionary<string, object> { { "user_id", "1" }, { "user_login", blog.Owner }, { "display_name", blog.Owner } } };
                    break;
                case "wp.getCategories":
                    result = blog.Categories.Select((c, i) => (object)new Dictionary<string, object>
                    {
                        { "categoryId", (i + 1).ToString() }, { "parentId", "0" }, { "categoryName", c }, { "description", c }
                    }).ToList();
                    break;
                case "wp.newCategory":
                    blog.Categories.Add((string)((IDictionary<string, object>)args[3])["name"]);
                    result = blog.Categories.Count;
                    break;
                case "metaWeblog.newPost":
                    IDictionary<string, object> content = (IDictionary<string, object>)args[3];
                    Post post = new Post
                    {
                        Site = blog.Id, Id = (State.Posts.Count + 1).ToString(), Title = (string)content["title"], Text = (string)content["description"],
                        Labels = ((List<object>)content["categories"]).Cast<string>().ToList(), Tags = ((string)content["mt_keywords"]).Split(',').ToList(),
                        Draft = !(bool)args[4]
                    };
                    post.Url = BaseUrl + "wordpress/" + blog.Id + "/?p=" + post.Id;
                    State.Posts.Add(post);
                    result = post.Id;
                    break;
                default:
                    return Reply.Xml(XmlRpc.Fault(-32601, "server error. requested method does not exist."), "text/xml");
            }
            return Reply.Xml(XmlRpc.Reply(result), "text/xml");
        }

        private Reply Ping(Call call)
        {
            if (call.Path != "/ping" || string.IsNullOrEmpty(call["url"]))
                return Reply.Text("Ping failed.");
            State.Posts.Add(new Post { Site = "ping", Title = call["name"], Url = call["url"] });
            return Reply.Text("Thanks for the ping.");
        }

        /// <summary>
        /// One short link per long one, kept. An unknown key or address is refused in the reply's
        /// status_code; past the rate limit the request itself is refused.
        /// </summary>
        private Reply Shorten(Call call)
        {
            if (++State.ShortenCalls > State.ShortenLimit)
                return Reply.Error(403, "RATE_LIMIT_EXCEEDED");
            string longUrl = call["longUrl"];
            if (!State.BitlyKeys.Contains(call["apiKey"]) || !Uri.IsWellFormedUriString(longUrl, UriKind.Absolute))
                return Reply.Json(new { status_code = 500, status_txt = State.BitlyKeys.Contains(call["apiKey"]) ? "INVALID_URI" : "INVALID_APIKEY", data = new object[0] });
            if (!State.ShortLinks.TryGetValue(longUrl, out string shortUrl))
                State.ShortLinks[longUrl] = shortUrl = "http://bit.ly/" + (State.ShortLinks.Count + 1).ToString("x6");
            return Reply.Json(new { status_code = 200, status_txt = "OK", data = new { url = shortUrl, long_url = longUrl, hash = shortUrl.Substring(14) } });
        }
    }
}
