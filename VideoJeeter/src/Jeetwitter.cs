/*
 * Signs a user in to the microblogging service with a PIN by using Twitterizer's OAuth helpers.
 * GetRequestToken must be called first. The user then authorises that token and enters the PIN
 * shown. GetAccessToken exchanges the token and PIN for the account's access token.
 */
using System;
using Twitterizer;

namespace VideoJeeter
{
    public class Jeetwitter
    {
        public const String TWITTER_REQUEST_TOKEN_URL = "https://api.twitter.com/oauth/request_token";
        public const String TWITTER_AUTHORIZE_URL = "https://api.twitter.com/oauth/authorize?oauth_token=";
        public const String TWITTER_ACCESS_TOKEN = "https://api.twitter.com/oauth/access_token";
        /// <summary>
        /// "oob" requests out-of-band authorisation, so the service displays a PIN instead of
        /// redirecting to a callback.
        /// </summary>
        public const String CALLBACK_URL = "oob";


        public static OAuthTokenResponse GetRequestToken()
        {
            return OAuthUtility.GetRequestToken(Globals.TWITTER_CONSUMER_KEY, Globals.TWITTER_CONSUMER_SECRET, CALLBACK_URL);
        }

        public static OAuthTokenResponse GetAccessToken(OAuthTokenResponse token, String pin)
        {
            // Only token.Token is read, so a null token throws before any request is sent.
            return OAuthUtility.GetAccessToken(Globals.TWITTER_CONSUMER_KEY, Globals.TWITTER_CONSUMER_SECRET, token.Token, pin);
        }

    }
}
