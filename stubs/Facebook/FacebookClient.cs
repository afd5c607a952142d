/*
 * Stand-in for the Facebook C# SDK (namespace Facebook), which no package registry serves. It
 * holds the members the project calls: Graph API calls over HTTPS to graph.facebook.com, with the
 * client's access token, and the JSON reply as dictionaries and arrays. A Graph error reaches the
 * caller as the WebException of its reply.
 */
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace Facebook
{
    public class FacebookClient
    {
        private const string GRAPH_URL = "https://graph.facebook.com/";

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; set; }

        public object Get(string path)
        {
            using (WebClient client = NewClient())
                return Parse(client.DownloadString(GRAPH_URL + path + (AccessToken == null ? "" : (path.Contains("?") ? "&" : "?") + "access_token=" + HttpUtility.UrlEncode(AccessToken))));
        }

        /// <summary>
        /// Posts each property of parameters, and the access token, as a form field.
        /// </summary>
        public object Post(string path, object parameters)
        {
            string form = string.Join("&", parameters.GetType().GetProperties()
                .Select(p => p.Name + "=" + HttpUtility.UrlEncode(p.GetValue(parameters, null)?.ToString())));
            if (AccessToken != null)
                form += "&access_token=" + HttpUtility.UrlEncode(AccessToken);
            using (WebClient client = NewClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return Parse(client.UploadString(GRAPH_URL + path, form));
            }
        }

        private static WebClient NewClient()
        {
            return new WebClient { Encoding = Encoding.UTF8 };
        }

        private static object Parse(string json)
        {
            return new JavaScriptSerializer().DeserializeObject(json);
        }
    }
}
