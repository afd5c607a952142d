/*
 * Runs the Twitter PIN sign-in for a blog inside an embedded web page whose script calls back into
 * this form. GetTwitterPin must run first to store a request token, then SubmitPin exchanges that
 * token and the user's PIN for an access token, writes the account details onto the blog, saves it
 * and closes the form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using VideoJeeter;
using Twitterizer;

namespace VideojeetApp
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class ConnectTwitter : Form
    {
        private VideoFenvarexLib.Blog Blog;
        /// <summary>
        /// Holds the request token between the two script calls, then is replaced by the access
        /// token in SubmitPin.
        /// </summary>
        private OAuthTokenResponse Token;
        /// <summary>
        /// Read by the caller after the dialog closes; set to true only after the blog was saved.
        /// </summary>
        public bool Result = false;
        public ConnectTwitter(VideoFenvarexLib.Blog blog)
        {
            this.Blog = blog;
            InitializeComponent();
        }

        private void ConnectTwitter_Load(object sender, EventArgs e)
        {
            // Exposes the public methods to the page's script, which needs the class to be
            // ComVisible.
            content.ObjectForScripting = this;
            content.Navigate(Globals.GetFilePath(@"connectw\step1.htm"));
        }

        public void GetTwitterPin()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                this.Token = Jeetwitter.GetRequestToken();
                // Opens the authorize page in the default browser, where the user obtains the PIN.
                Process.Start(Jeetwitter.TWITTER_AUTHORIZE_URL + this.Token.Token);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        public void SubmitPin(string pin)
        {
            try
            {
                // Any exception, from the exchange or the save, lands in the catch below and
                // leaves the form open for another PIN.
                this.Token = Jeetwitter.GetAccessToken(this.Token, pin);
                this.Blog.TwScreenName = this.Token.ScreenName;
                this.Blog.TwToken = this.Token.Token;
                this.Blog.TwTokenSecret = this.Token.TokenSecret;
                this.Blog.TwUserID = this.Token.UserId.ToString();
                VideoDB.SaveBlog(this.Blog ,false);
                this.Result = true;
                this.Close();
            }
            catch
            {
                MessageBox.Show("Something went wrong while trying to authenticate Twitter. Did you enter the correct PIN?", "Error authenticating twitter",
                      MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.Result = false;
            }
        }

    }
}
