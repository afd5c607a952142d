/*
 * Wraps Google's OAuth 2.0 token endpoints and the Blogger v3 REST API with RestSharp, and parses
 * every response body into a JObject. GetShortAccessToken turns an authorization code into an
 * access token and a refresh token. Before each Blogger call, GetValidAccessToken checks the
 * current access token against tokeninfo and swaps in a refreshed one when Google answers
 * invalid_token. The Blog overloads of GetBloggerRequest write a replacement token back onto the
 * Blog and store it through VideoDB.SaveBlog, while the string overload uses it only for that one
 * request. GetBlogs builds Blog records from the signed-in user's blog list.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using VideoJeeter;
using static VideoJeeter.VideoFenvarexLib;

namespace VideojeetApp
{
    public class BloggerAPI
    {
        public const string API_KEY = "YOUR_API_KEY";
        public const string OAUTH_CLIENT_ID = "YOUR_OAUTH_CLIENT_ID";
        public const string OAUTH_CLIENT_SECRET = "YOUR_OAUTH_CLIENT_SECRET";
        public const string OAUTH_REDIR = "urn:ietf:wg:oauth:2.0:oob";
        public const string OAUTH_URL = "https://accounts.google.com/o/oauth2/auth";
        private const string OAUTH_BASE_URL = "https://www.googleapis.com/oauth2/v1/";
        public const string OAUTH_SHORT_TOKEN = "https://accounts.google.com/o/oauth2/token";
        public const string OAUTH_SCOPE = "https://www.googleapis.com/auth/blogger";
        public const string BLOGGER_BASE_URL = "https://www.googleapis.com/blogger/v3/";

        /// <summary>
        /// Returns the caller's token unchanged when tokeninfo reports no error. Only the exact
        /// error value "invalid_token" leads to a refresh.
        /// </summary>
        public static string GetValidAccessToken(string accesstoken, string refreshcode, string successcode)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("access_token", accesstoken);

            // Because ret is dynamic over a JObject, reading ret.error yields null when the JSON
            // has no "error" property, so a successful tokeninfo reply takes the else branch.
            dynamic ret = GetOauthRequest("tokeninfo", para);
            if (ret.error != null)
            {
                if (ret.error == "invalid_token")
                {
                    //refresh
                    return GetRefreshAccessToken(refreshcode, successcode);
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return accesstoken;
            }
        }

        /// <summary>
        /// Posts the authorization code with grant_type authorization_code and reads access_token
        /// and refresh_token from the JSON reply. A property missing from the reply comes back as
        /// null.
        /// </summary>
        public static string GetShortAccessToken(string success_code, out string refresh_token)
        {
            RestClient client = new RestClient(OAUTH_SHORT_TOKEN);
            // With a POST request, RestSharp sends the default GetOrPost parameters below as a
            // form-encoded body, which this header labels.
            client.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");
            RestRequest request = new RestRequest();
            request.AddParameter("code", success_code);
            request.AddParameter("client_id", OAUTH_CLIENT_ID);
            request.AddParameter("client_secret", OAUTH_CLIENT_SECRET);
            request.AddParameter("redirect_uri", OAUTH_REDIR);
            request.AddParameter("grant_type", "authorization_code");
            request.Method = Method.POST;
            var response = client.Execute(request);
            dynamic jobj = JObject.Parse(response.Content);
            string accesstoken = jobj.access_token;
            refresh_token = jobj.refresh_token;
            return accesstoken;
        }
        /// <summary>
        /// Uses the same token endpoint as GetShortAccessToken, but sends grant_type refresh_token
        /// and no redirect_uri. The return value is the access_token field of the reply.
        /// </summary>
        public static string GetRefreshAccessToken(string refresh_token, string successcode)
        {
            RestClient client = new RestClient(OAUTH_SHORT_TOKEN);
            client.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");
            RestRequest request = new RestRequest();
            request.AddParameter("refresh_token", refresh_token);
            request.AddParameter("client_id", OAUTH_CLIENT_ID);
            request.AddParameter("client_secret", OAUTH_CLIENT_SECRET);
            request.AddParameter("grant_type", "refresh_token");
            request.Method = Method.POST;
            var response = client.Execute(request);
            dynamic jobj = JObject.Parse(response.Content);
            string accesstoken = jobj.access_token;
            refresh_token = jobj.refresh_token;
            return accesstoken;
        }

        /// <summary>
        /// Issues a GET, the RestSharp default, so each entry in param becomes a query parameter. A
        /// reply body that is not a JSON object makes JObject.Parse throw.
        /// </summary>
        public static JObject GetOauthRequest(string endpoint, Dictionary<string, string> param)
        {
            RestClient client = new RestClient(OAUTH_BASE_URL + endpoint);
            RestRequest request = new RestRequest();
            foreach (var p in param)
            {
                request.AddParameter(p.Key, p.Value);
            }
            var response = client.Execute(request);
            return JObject.Parse(response.Content);
        }

        public static JObject GetBloggerRequest(string endpoint, Dictionary<string, string> param, string refresh_token, 
            string success_token, string access_token)
        {
            // GetValidAccessToken returns "" for any tokeninfo error other than invalid_token, and
            // null when the refresh fails; in both cases the caller's original token is still sent.
            string validtoken = GetValidAccessToken(access_token, refresh_token, success_token);
            // For example, if tokeninfo accepts "abc", validtoken is "abc" and nothing changes. If
            // a refresh returns "xyz", the request below is sent with "xyz".
            if (validtoken != access_token && !string.IsNullOrEmpty(validtoken))
            {
                access_token = validtoken;
            }

            RestClient client = new RestClient(BLOGGER_BASE_URL + endpoint);
            RestRequest request = new RestRequest();
            request.AddParameter("key", API_KEY);
            // Only affects this call. The caller still holds the old token because it is not
            // returned.
            request.AddParameter("access_token", access_token, ParameterType.QueryString);
            foreach (var p in param)
            {
                request.AddParameter(p.Key, p.Value);
            }
            var response = client.Execute(request);
            return JObject.Parse(response.Content);
        }

        /// <summary>
        /// Same GET request as the overload above, but it takes the tokens from the Blog and keeps
        /// a refreshed token on that Blog.
        /// </summary>
        public static JObject GetBloggerRequest(string endpoint, Dictionary<string, string> param, Blog blog)
        {
            string accesstoken = GetValidAccessToken(blog.Access_Token, blog.Refresh_Token, blog.Success_Code);
            if (accesstoken != blog.Access_Token && !string.IsNullOrEmpty(accesstoken))
            {
                blog.Access_Token = accesstoken;
                // Stores the new token right away, so later calls on this or a reloaded Blog can
                // skip the refresh.
                VideoDB.SaveBlog(blog, true);
            }
            RestClient client = new RestClient(BLOGGER_BASE_URL + endpoint);
            RestRequest request = new RestRequest();
            request.AddParameter("key", API_KEY);
            // Read after the possible update above, so a refreshed token is the one that gets
            // sent.
            request.AddParameter("access_token", blog.Access_Token, ParameterType.QueryString);
            foreach (var p in param)
            {
                request.AddParameter(p.Key, p.Value);
            }
            var response = client.Execute(request);
            return JObject.Parse(response.Content);
        }
        /// <summary>
        /// POST variant used to send a JSON body, for example to create content, with the token
        /// handled the same way as the overload above.
        /// </summary>
        public static JObject GetBloggerRequest(string endpoint, Dictionary<string, string> param, Blog blog, 
            JObject jobj /* Body based content type */)
        {
            string accesstoken = GetValidAccessToken(blog.Access_Token, blog.Refresh_Token, blog.Success_Code);
            if (accesstoken != blog.Access_Token && !string.IsNullOrEmpty(accesstoken))
            {
                blog.Access_Token = accesstoken;
                VideoDB.SaveBlog(blog, true);
            }
            RestClient client = new RestClient(BLOGGER_BASE_URL + endpoint);
            RestRequest request = new RestRequest();
            // Placed explicitly in the query string because, on a POST, GetOrPost parameters would
            // compete with the JSON request body.
            request.AddParameter("key", API_KEY, ParameterType.QueryString);
            request.AddParameter("access_token", blog.Access_Token, ParameterType.QueryString);
            foreach (var p in param)
            {
                request.AddParameter(p.Key, p.Value, ParameterType.QueryString);
            }
            // The JSON object is sent as the POST body, while the key, the token and the entries in
            // param stay URL parameters.
            request.RequestFormat = DataFormat.Json;
            // For a RequestBody parameter, RestSharp uses the parameter name as the body's content
            // type.
            request.AddParameter("application/json", jobj, ParameterType.RequestBody);
            request.Method = Method.POST;
            var response = client.Execute(request);
            return JObject.Parse(response.Content);
        }

        /// <summary>
        /// Gets existing blogs. Exclude not live blogs.
        /// </summary>
        public static List<Blog> GetBlogs(string refresh_token, string success_token, string access_token)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            // Together with the "self" segment in the endpoint path, this selects the blogs of the
            // user who owns the access token.
            param.Add("userId", "self");
            dynamic ret = GetBloggerRequest("users/self/blogs", param, refresh_token, success_token, access_token);
            List<Blog> results = new List<Blog>();
            // ret.items is null when the reply carries no items property, for example an error
            // reply.
            if (ret.items != null && ret.items.Count > 0)
            {
                foreach (dynamic b in ret.items)
                {
                    // Compares the dynamic JSON value with the string, so a blog whose status is
                    // anything other than "LIVE", or has no status, is skipped.
                    if(b.status == "LIVE")
                    {
                        Blog blogtemp = new Blog();
                        blogtemp.Title = b.name;
                        blogtemp.Url = b.url;
                        blogtemp.BlogID = b.id;
                        blogtemp.SelfLink = b.selfLink;
                        blogtemp.Refresh_Token = refresh_token;
                        blogtemp.Success_Code = success_token;
                        blogtemp.Access_Token = access_token;
                        results.Add(blogtemp);
                    }
                }
            }
            return results;
        }
    }
}
