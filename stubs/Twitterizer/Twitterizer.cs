/*
 * Stand-in for the Twitterizer library, which no package registry serves. It holds the members
 * the project calls: the OAuth 1.0a PIN sign-in (request token, then access token for the PIN)
 * and a status update, each an HMAC-SHA1 signed request to api.twitter.com.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Twitterizer
{
    /// <summary>
    /// The library's RequestResult has more values than these three, such as BadRequest and
    /// RateLimited. This stub reports only Success, Unauthorized or Unknown.
    /// </summary>
    public enum RequestResult
    {
        Success,
        Unauthorized,
        Unknown
    }

    public class OAuthTokens
    {
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
    }

    public class OAuthTokenResponse
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string ScreenName { get; set; }
        public decimal UserId { get; set; }
    }

    public static class OAuthUtility
    {
        private const string API_URL = "https://api.twitter.com/";

        public static OAuthTokenResponse GetRequestToken(string consumerKey, string consumerSecret, string callbackAddress)
        {
            return Tokens(Send(API_URL + "oauth/request_token", new OAuthTokens { ConsumerKey = consumerKey, ConsumerSecret = consumerSecret },
                new Dictionary<string, string> { { "oauth_callback", callbackAddress } }, null));
        }

        public static OAuthTokenResponse GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string verifier)
        {
            return Tokens(Send(API_URL + "oauth/access_token", new OAuthTokens { ConsumerKey = consumerKey, ConsumerSecret = consumerSecret, AccessToken = requestToken },
                new Dictionary<string, string> { { "oauth_verifier", verifier } }, null));
        }

        private static OAuthTokenResponse Tokens(string reply)
        {
            var values = HttpUtility.ParseQueryString(reply);
            return new OAuthTokenResponse
            {
                Token = values["oauth_token"],
                TokenSecret = values["oauth_token_secret"],
                ScreenName = values["screen_name"],
                UserId = values["user_id"] == null ? 0 : decimal.Parse(values["user_id"])
            };
        }

        /// <summary>
        /// POSTs the form with an OAuth Authorization header signed by the consumer secret and the
        /// token secret, and returns the reply's body. A refused request throws its WebException.
        /// </summary>
        internal static string Send(string url, OAuthTokens tokens, Dictionary<string, string> oauthExtra, Dictionary<string, string> form)
        {
            form = form ?? new Dictionary<string, string>();
            var oauth = new Dictionary<string, string>(oauthExtra)
            {
                { "oauth_consumer_key", tokens.ConsumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_version", "1.0" }
            };
            if (tokens.AccessToken != null)
                oauth.Add("oauth_token", tokens.AccessToken);

            string signed = string.Join("&", oauth.Concat(form).Select(p => Encode(p.Key) + "=" + Encode(p.Value)).OrderBy(p => p, StringComparer.Ordinal));
            string baseString = "POST&" + Encode(url) + "&" + Encode(signed);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(tokens.ConsumerSecret) + "&" + Encode(tokens.AccessTokenSecret ?? ""))))
                oauth.Add("oauth_signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Headers[HttpRequestHeader.Authorization] = "OAuth " + string.Join(", ", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));
            byte[] body = Encoding.UTF8.GetBytes(string.Join("&", form.Select(p => Encode(p.Key) + "=" + Encode(p.Value))));
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }
    }

    /// <summary>
    /// The library's TwitterResponse also carries the returned object and an error message. Here
    /// only Result exists, so a caller cannot read the posted status back.
    /// </summary>
    public class TwitterResponse<T>
    {
        public RequestResult Result { get; set; }
    }

    public class TwitterStatus
    {
        public static TwitterResponse<TwitterStatus> Update(OAuthTokens tokens, string text)
        {
            try
            {
                OAuthUtility.Send("https://api.twitter.com/1.1/statuses/update.json", tokens, new Dictionary<string, string>(),
                    new Dictionary<string, string> { { "status", text } });
                return new TwitterResponse<TwitterStatus> { Result = RequestResult.Success };
            }
            catch (WebException ex)
            {
                bool unauthorized = (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized;
                return new TwitterResponse<TwitterStatus> { Result = unauthorized ? RequestResult.Unauthorized : RequestResult.Unknown };
            }
        }
    }
}
