/*
 * Runs a Facebook login inside an embedded browser and collects the tokens it yields. Showing the
 * form starts navigation to the login URL. Every finished navigation is checked until the success
 * page arrives. The token from that page is exchanged for a long-lived one, which is stored on the
 * blog passed to the constructor, and the user's managed pages are then gathered. Callers read
 * Result and Pages after the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Facebook;
using static VideoJeeter.VideoFenvarexLib;

namespace VideojeetApp
{
    [ComVisibleAttribute(true)]
    public partial class AccessTokenGetter : Form
    {
        private readonly string _appid;
        private readonly string _appsecret;
        /// <summary>
        /// Becomes true only after the token and pages have been gathered, so closing the window
        /// earlier leaves it false.
        /// </summary>
        public bool Result = false;
        private Blog _blog;
        /// <summary>
        /// Null until the login completes. It is keyed by page name, so two pages with the same
        /// name keep only the last one read.
        /// </summary>
        public Dictionary<string, string> Pages;
        public AccessTokenGetter(string appid, string appsecret, Blog blog)
        {
            InitializeComponent();
            _blog = blog;
            _appid = appid;
            _appsecret = appsecret;
        }

        private void AccessTokenGetter_Shown(object sender, EventArgs e)
        {
            GetAccess();
        }

        private void GetAccess()
        {
            // The "[appid]" placeholder in the login URL template is replaced with this form's app
            // id.
            content.Navigate(FBChap.FB_LOGIN_URL.Replace("[appid]", _appid));
        }

        private void content_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {

        }

        /// <summary>
        /// The login ends on the login_success page with a short-lived token in the fragment. It is
        /// exchanged for a long-lived one, kept on the blog, and each page the user manages goes
        /// into Pages as its name and "page token||page id".
        /// </summary>
        private void content_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Intermediate login pages also raise this event; only the success page whose fragment
            // carries a token gets past this check.
            if (!e.Url.AbsolutePath.EndsWith("/connect/login_success.html") || !e.Url.Fragment.Contains("access_token="))
                return;

            string shorttoken = GetAccessTokenFromFragment(e.Url.Fragment);
            // The exchange response goes through the same fragment parser, so the token must be
            // its first parameter.
            string longtoken = GetAccessTokenFromFragment(FBChap.GetLongTermToken(_appid, _appsecret, shorttoken));
            _blog.FacebookAccessToken = longtoken;

            Pages = new Dictionary<string, string>();
            // The Graph API "me/accounts" result holds a "data" array, and each entry carries
            // name, access_token and id.
            var accounts = (IDictionary<string, object>)new FacebookClient(longtoken).Get("me/accounts");
            foreach (IDictionary<string, object> page in (object[])accounts["data"])
            {
                Pages[(string)page["name"]] = page["access_token"] + "||" + page["id"];
            }
            Result = true;
            this.Close();
        }
        private string GetAccessTokenFromFragment(string urlfrag)
        {
            // Takes everything after the first '=' up to the next '&'. For example,
            // "#access_token=ABC&expires_in=3600" yields "ABC". With no '=', IndexOf gives -1 and
            // the whole string is returned.
            string access_token = urlfrag.Substring(urlfrag.IndexOf("=") + 1);
            if (access_token.Contains("&"))
            {
                access_token = access_token.Substring(0, access_token.IndexOf("&"));
            }
            return access_token;
        }
    }
}
