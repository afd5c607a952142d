/*
 * Wraps the Google OAuth 2.0 token endpoints and the Blogger v3 REST API in static helpers. An
 * authorization code from the consent step is exchanged once for an access token and a refresh
 * token. After that, every Blogger call first passes its stored access token through
 * GetValidAccessToken, which asks the tokeninfo endpoint and, on invalid_token, gets a new token
 * with the refresh token. The Blog-based overloads write a renewed token back into the Blog and
 * persist it through VideoDB.SaveBlog, so later calls start from the fresh value. Every response
 * body is parsed as JSON and returned as a JObject, and GetBlogs turns the user's blog list into
 * Blog records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Newtonsoft.Json.Linq;

namespace VideoJeeter
{
    public class BloggerAPI
    {
        /// <summary>
        /// Sent as the "key" parameter on every Blogger request, alongside the user's access token.
        /// </summary>
        public const string API_KEY = "YOUR_API_KEY";

        public const string OAUTH_CLIENT_ID = "YOUR_OAUTH_CLIENT_ID";
        public const string OAUTH_CLIENT_SECRET = "YOUR_OAUTH_CLIENT_SECRET";
        /// <summary>
        /// Out-of-band redirect, so the consent page shows the code to the user; the token exchange
        /// must send this same value as redirect_uri.
        /// </summary>
        public const string OAUTH_REDIR = "urn:ietf:wg:oauth:2.0:oob";
        public const string OAUTH_URL = "https://accounts.google.com/o/oauth2/auth";
        private const string OAUTH_BASE_URL = "https://www.googleapis.com/oauth2/v1/";
        /// <summary>
        /// One token endpoint serves both the authorization-code exchange and the refresh-token
        /// grant.
        /// </summary>
        public const string OAUTH_SHORT_TOKEN = "https://accounts.google.com/o/oauth2/token";
        public const string OAUTH_SCOPE = "https://www.googleapis.com/auth/blogger";

        public const string BLOGGER_BASE_URL = "https://www.googleapis.com/blogger/v3/";

        /// <summary>
        /// Returns the given token unchanged when tokeninfo reports no error. On invalid_token it
        /// returns whatever the refresh grant yields, and on any other error it returns an empty
        /// string, which the Blogger helpers treat as "keep the old token".
        /// </summary>
        public static string GetValidAccessToken(string accesstoken, string refreshcode, string successcode)
        {
            var param = new Dictionary<string, string>();
            param.Add("access_token", accesstoken);
            var req = GetOauthRequest("tokeninfo", param);
            // tokeninfo answers with an "error" field when the token is expired or unknown, so an
            // absent field means the token still works.
            if(req["error"] != null)
            {
                if ((string)req["error"] == "invalid_token")
                {
                    return GetRefreshAccessToken(refreshcode, successcode);
                }
                return "";
            }
            else
            {
                return accesstoken;
            }
        }

        /// <summary>
        /// POSTs the one-time authorization code with grant_type authorization_code and returns the
        /// access token, handing the refresh token back through the out parameter. A missing key
        /// casts to null, and a non-JSON body makes JObject.Parse throw.
        /// </summary>
        public static string GetShortAccessToken(string success_code, out string refresh_token)
        {
            var client = new RestClient(OAUTH_SHORT_TOKEN);
            client.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");
            var req = new RestRequest();
            req.AddParameter("code", success_code);
            req.AddParameter("client_id", OAUTH_CLIENT_ID);
            req.AddParameter("client_secret", OAUTH_CLIENT_SECRET);
            req.AddParameter("redirect_uri", OAUTH_REDIR);
            req.AddParameter("grant_type", "authorization_code");
            req.Method = Method.POST;
            var response = client.Execute(req);
            var obj = JObject.Parse(response.Content);
            var acctoken = (string)obj["access_token"];
            refresh_token = (string)obj["refresh_token"];
            return acctoken;
        }

        /// <summary>
        /// Uses the refresh_token grant and returns only the new access token to the caller.
        /// </summary>
        public static string GetRefreshAccessToken(string refresh_token, string successcode)
        {
            var client = new RestClient(OAUTH_SHORT_TOKEN);
            client.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");
            var req = new RestRequest();
            req.AddParameter("refresh_token", refresh_token);
            req.AddParameter("client_id", OAUTH_CLIENT_ID);
            req.AddParameter("client_secret", OAUTH_CLIENT_SECRET);
            req.AddParameter("grant_type", "refresh_token");
            req.Method = Method.POST;
            var response = client.Execute(req);
            var obj = JObject.Parse(response.Content);
            var acctoken = (string)obj["access_token"];
            refresh_token = (string)obj["refresh_token"];
            return acctoken;
        }

        /// <summary>
        /// Sent as a plain GET, so each entry in param becomes a query-string parameter, with no
        /// API key attached.
        /// </summary>
        public static JObject GetOauthRequest(string endpoint, Dictionary<string, string> param)
        {
            var client = new RestClient(OAUTH_BASE_URL + endpoint);

            var req = new RestRequest();
            foreach (var item in param)
            {
                req.AddParameter(item.Key, item.Value);
            }

            var resp = client.Execute(req);
            return JObject.Parse(resp.Content);
        }

        /// <summary>
        /// A renewed token is used only for this one request and is not passed back, so the
        /// caller's copy stays as it was. An empty validation result, or a failed refresh,
        /// falls back to the original token.
        /// </summary>
        public static JObject GetBloggerRequest(string endpoint, Dictionary<string, string> param, string refresh_token, string success_token, string access_token)
        {
            string acctoken = GetValidAccessToken(access_token, refresh_token, success_token);
            if(acctoken != access_token && !string.IsNullOrEmpty(acctoken))
            {
                access_token = acctoken;
            }
            var client = new RestClient(BLOGGER_BASE_URL + endpoint);

            var req = new RestRequest();
            req.AddParameter("key", API_KEY);
            req.AddParameter("access_token", access_token, ParameterType.QueryString);
            foreach (var item in param)
            {
                req.AddParameter(item.Key, item.Value);
            }

            var resp = client.Execute(req);
            return JObject.Parse(resp.Content);
        }
        /// <summary>
        /// Example: Access_Token "A" has expired and the refresh gives "B", so the blog now holds
        /// "B", is saved, and the request sends "B". An empty validation result, or a failed
        /// refresh, keeps and sends the blog's stored token.
        /// </summary>
        public static JObject GetBloggerRequest(string endpoint, Dictionary<string, string> param, VideoFenvarexLib.Blog blog)
        {
            string acctoken = GetValidAccessToken(blog.Access_Token, blog.Refresh_Token, blog.Success_Code);
            if (acctoken != blog.Access_Token && !string.IsNullOrEmpty(acctoken))
            {
                blog.Access_Token = acctoken;
                VideoDB.SaveBlog(blog, true);
            }
            var client = new RestClient(BLOGGER_BASE_URL + endpoint);

            var req = new RestRequest();
            req.AddParameter("key", API_KEY);
            req.AddParameter("access_token", blog.Access_Token, ParameterType.QueryString);
            foreach (var item in param)
            {
                req.AddParameter(item.Key, item.Value);
            }

            var resp = client.Execute(req);
            return JObject.Parse(resp.Content);
        }

        /// <summary>
        /// Write variant: a POST whose JSON body is jobj. Because the body slot is taken, the key,
        /// the token and every entry in param are forced into the query string.
        /// </summary>
        public static JObject GetBloggerRequest(string endpoint, Dictionary<string, string> param, VideoFenvarexLib.Blog blog,JObject jobj)
        {
            string acctoken = GetValidAccessToken(blog.Access_Token, blog.Refresh_Token, blog.Success_Code);
            if (acctoken != blog.Access_Token && !string.IsNullOrEmpty(acctoken))
            {
                blog.Access_Token = acctoken;
                VideoDB.SaveBlog(blog, true);
            }
            var client = new RestClient(BLOGGER_BASE_URL + endpoint);

            var req = new RestRequest();
            req.AddParameter("key", API_KEY, ParameterType.QueryString);
            req.AddParameter("access_token", blog.Access_Token, ParameterType.QueryString);
            foreach (var item in param)
            {
                req.AddParameter(item.Key, item.Value, ParameterType.QueryString);
            }
            req.Method = Method.POST;
            req.AddHeader("Accept", "application/json");
            req.RequestFormat = DataFormat.Json;
            // RestSharp uses the parameter name as the body's content type.
            req.AddParameter("application/json", jobj, ParameterType.RequestBody);
            var resp = client.Execute(req);
            return JObject.Parse(resp.Content);
        }

        /// <summary>
        /// Lists the blogs of the signed-in user and keeps only those with status LIVE. Each Blog
        /// gets the tokens passed in, not any renewed one, so each blog can later validate and
        /// refresh its own token.
        /// </summary>
        public static List<VideoFenvarexLib.Blog> GetBlogs(string refresh_token, string success_token, string access_token)
        {
            var param = new Dictionary<string, string>();
            param.Add("userId", "self");
            var req = GetBloggerRequest("users/self/blogs", param, refresh_token, success_token, access_token);
            var lblogs = new List<VideoFenvarexLib.Blog>();
            // When the response has no "items", whether because the user has no blogs or because
            // it is an error reply, an empty list is returned.
            if(req["items"] != null && req["items"].Count() > 0)
            {
                foreach(var rec in req["items"])
                {
                    if((string)rec["status"] == "LIVE")
                    {
                        var blog = new VideoFenvarexLib.Blog();
                        blog.Title = (string)rec["name"];
                        blog.Url = (string)rec["url"];
                        blog.BlogID = (string)rec["id"];
                        blog.SelfLink = (string)rec["selfLink"];
                        blog.Refresh_Token = refresh_token;
                        blog.Success_Code = success_token;
                        blog.Access_Token = access_token;
                        lblogs.Add(blog);
                    }
                }
            }
            return lblogs;
        }
    }
}
