using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace VideojeetApp
{
    /// <summary>
    /// Signs a Blogger account in: opens Google's consent page in the system browser, takes the
    /// code the user copies from it and exchanges it for the tokens. Closes with DialogResult.Yes
    /// once the tokens are in.
    /// </summary>
    public partial class Oauth : Form
    {
        public string Refresh_Token;
        public string Access_Token;
        public string Success_Token;

        public Oauth()
        {
            InitializeComponent();
            urlBox.Text = BloggerAPI.OAUTH_URL + "?client_id=" + Uri.EscapeDataString(BloggerAPI.OAUTH_CLIENT_ID)
                + "&redirect_uri=" + Uri.EscapeDataString(BloggerAPI.OAUTH_REDIR) + "&scope=" + Uri.EscapeDataString(BloggerAPI.OAUTH_SCOPE)
                + "&response_type=code";
        }

        private void Oauth_Shown(object sender, EventArgs e)
        {
            try
            {
                Process.Start(urlBox.Text);
            }
            catch (Win32Exception)
            {
                // No browser could be started: the address stays in the box to be opened by hand.
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                Success_Token = codeBox.Text.Trim();
                Access_Token = BloggerAPI.GetShortAccessToken(Success_Token, out Refresh_Token);
            }
            catch (Exception ex)
            {
                errorLabel.Text = ex.Message;
                return;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            if (string.IsNullOrEmpty(Access_Token))
            {
                errorLabel.Text = "Google did not accept this code. Please get a new one.";
                return;
            }
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }
    }
}
