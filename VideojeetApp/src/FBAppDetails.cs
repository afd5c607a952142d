/*
 * Collects a blog's Facebook app ID and secret, then the page it posts to, through embedded web
 * pages whose script calls the public methods. SaveFBApp stores the app details, runs
 * AccessTokenGetter and, on success, builds checkbox markup for each page and loads the chooser
 * page. DocumentCompleted injects that markup once pageMode is "selectpage", and SaveFBPgAcckTok
 * stores the picked page, saves and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using VideoJeeter;

namespace VideojeetApp
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class FBAppDetails : Form
    {
        private  VideoFenvarexLib.Blog _blog;

        /// <summary>
        /// Tells DocumentCompleted which page has just loaded, so the list is injected only into
        /// the chooser page.
        /// </summary>
        private string pageMode = "";

        public bool Result = false;

        /// <summary>
        /// Example: a first page titled "News" with value "x" yields id 'pg1', label "News" and tag
        /// 'x'.
        /// </summary>
        private string _template = "<input type='checkbox' id='pg[pgid]' tag='[pacctok]' name='pgs'  class='pgs' /> <label for='pg[pgid]'>[pgtitle]</label><br />";

        System.Text.StringBuilder pagelist = new System.Text.StringBuilder();

       public FBAppDetails(VideoFenvarexLib.Blog blog)
        {
            _blog = blog;
            InitializeComponent();
        }

        private void FBAppDetails_Load(object sender, EventArgs e)
        {
            pageMode = "getsecret";
            content.Navigate(Globals.GetFilePath(@"FBAppDetails\fbappdetails.htm"));
            content.ObjectForScripting = this;
        }

        public void SaveFBApp(string appid, string appsec)
        {
            _blog.FBAppID = appid;
            _blog.FBAppSecret = appsec;
            // The app ID and secret are saved before the token dialog, so they persist even if it
            // fails.
            VideoDB.SaveBlog(_blog, false);

            AccessTokenGetter at = new AccessTokenGetter(_blog.FBAppID, _blog.FBAppSecret,_blog);
            at.ShowDialog(this);
            if (at.Result)
            {
                Dictionary<string,string> pgs = at.Pages;
                int i = 1;
                foreach (KeyValuePair<string, string> kvp in pgs)
                {
                    // Title and value are HTML-encoded so markup characters in them show as text.
                    pagelist.Append(_template.Replace("[pgid]" , i.ToString()).Replace("[pgtitle]" , System.Net.WebUtility.HtmlEncode(kvp.Key)).Replace("[pacctok]" , System.Net.WebUtility.HtmlEncode(kvp.Value)));
                    i++;
                }
                pageMode = "selectpage";
                content.Navigate(Globals.GetFilePath(@"FBAppDetails\fbchoosepage.htm"));
            }
        }

        private void content_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (pageMode == "selectpage")
            {
                content.Document.GetElementById("pagelist").InnerHtml = pagelist.ToString();
            }
        }

        public void SaveFBPgAcckTok(string pacctok)
        {
            // Expects the token and the page ID joined by "||"; "tok||42" gives token "tok" and ID
            // "42", while input lacking a second piece makes strs[1] throw.
            string[] strs = pacctok.Split(new string[] { "||" } , StringSplitOptions.RemoveEmptyEntries);
            _blog.FBPageAccessToken = strs[0];
            _blog.FBPageID = strs[1];

            VideoDB.SaveBlog(_blog, false);
            this.Result = true;
            this.Close();
        }
    }
}
