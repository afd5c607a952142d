/*
 * Guides the user through adding a Blogger or WordPress blog using local HTML pages shown in an
 * embedded browser. Each time a page finishes loading, its document title decides which element
 * click handlers are attached. On the WordPress path, a credential form is tested and then saved.
 * On the Blogger path, an OAuth dialog supplies tokens, the blogs are fetched and rendered as
 * radio-button HTML, and the bloglist page injects that HTML and saves the checked blogs. The
 * handlers share Blogs, Blogslist and Login, and Result tells the caller whether anything was
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using static VideoJeeter.VideoFenvarexLib;

namespace VideojeetApp
{
    [ComVisible(true)]
    public partial class AddBlog : Form
    {
        /// <summary>
        /// Filled by GetBloggerBlog; FinishSubmitting matches checked input ids against these URLs.
        /// </summary>
        List<Blog> Blogs=null;
        /// <summary>
        /// Markup built after the Blogger fetch, then inserted when bloglist.htm loads.
        /// </summary>
        StringBuilder Blogslist = null;
        public bool Result = false;
        /// <summary>
        /// Set in SubmitWordPressPass; FinishSubmitting copies its two fields onto each Blogger
        /// blog it saves.
        /// </summary>
        private LoginDetails Login;

        public AddBlog()
        {
            InitializeComponent();
        }

        private void AddBlog_Load(object sender, EventArgs e)
        {
            content.Navigate(Globals.GetFilePath(@"addblog\addblog.htm"));
        }

        private void content_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Each navigation loads a new document, so handlers are reattached on every load.
            // Titles not listed here get no handlers.
            switch (content.Document.Title)
            {
                case "addblog":
                     
                    content.Document.GetElementById("blogger").Click +=
                        new HtmlElementEventHandler(GetBloggerBlog);
                    content.Document.GetElementById("wordpress").Click +=
                        new HtmlElementEventHandler(GetWordpressBlog);
                    break;
                case "wordpresspass":
                    content.Document.GetElementById("submit").Click +=
                        new HtmlElementEventHandler(SubmitWordPressPass);
                    break;
                case "bloglist":
                    GetBlogsListContent();
                    content.Document.GetElementById("finished").Click += new HtmlElementEventHandler(FinishSubmitting);
                    break;
            }
        }
        private void GetBlogsListContent()
        {
            // Relies on GetBloggerBlog having built Blogslist before it navigated to bloglist.htm.
            content.Document.GetElementById("blogslist").InnerHtml = Blogslist.ToString();
        }

        private void FinishSubmitting(Object sender, HtmlElementEventArgs args)
        {
            HtmlElementCollection templist = content.Document.GetElementsByTagName("input");
            // The inputs are the radio buttons whose ids were set from blog URLs in
            // GetBloggerBlog.
            foreach (HtmlElement eachblog in templist)
            {
                var result = eachblog.GetAttribute("checked");
                string url = eachblog.Id;
                // Result turns true as soon as one checked input is found, even if no blog URL
                // matches it.
                if (result == "True")
                {
                    // FindAll is used, so every blog sharing that URL is saved.
                    var blogstoadd=Blogs.FindAll(x=>x.Url==url);
                    foreach (Blog blog in blogstoadd)
                    {
                        blog.LoginID = Login.Emailid;
                        blog.Password = Login.Password;
                        blog.Type = Blogtype.Blogger;
                        // Blogger defaults: a gap of 45 here against 30 on the WordPress path,
                        // with 15 posts a day.
                        blog.PostGap = 45;
                        blog.AutoUpdate = true;
                        blog.MaxPostCountDaily = 15;
                        blog.PingSearch = true;
                        blog.State = PostState.Immediate;
                        blog.EmbedCode = VideoJeeter.Globals.EMBED_YOUTUBE;
                        VideoJeeter.VideoDB.SaveBlog(blog, false);
                    }
                    this.Result = true;
                }
            }
            this.Close();
        }

        private void GetBloggerBlog(Object sender, HtmlElementEventArgs args)
        {
            var authform = new Oauth();
            // Only DialogResult.Yes continues; any other result leaves the current page as it is.
            if (authform.ShowDialog(this) == System.Windows.Forms.DialogResult.Yes)
            {
                string refresh_token = authform.Refresh_Token;

                string access_token = authform.Access_Token;
                string success_token = authform.Success_Token;
                try
                {
                    Blogslist = new StringBuilder();
                    Blogs = BloggerAPI.GetBlogs(refresh_token, success_token, access_token);
                    if (Blogs.Count > 0)
                    {
                        // The OAuth tokens are copied onto every returned blog so that each saved
                        // blog carries them.
                        for (int i = 0; i <= Blogs.Count - 1; i++)
                        {
                            Blogs[i].Refresh_Token = refresh_token;
                            Blogs[i].Access_Token = access_token;
                            Blogs[i].Success_Code = success_token;
                        }
                    }
                }
                catch (Exception mbe)
                {
                    // showError is a script function in the loaded page. On failure the user stays
                    // on that page and Result is false.
                    content.Document.InvokeScript("showError", new object[] { mbe.Message });
                    this.Result = false;
                    return;
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
                if (Blogs != null)
                {
                    // The list is rebuilt from scratch. Each radio shares the name 'blog', so HTML
                    // grouping lets at most one be checked at a time.
                    Blogslist = new StringBuilder();
                    foreach (var blog in Blogs)
                    {
                        string blogUrl = WebUtility.HtmlEncode(blog.Url);
                        string blogTitle = WebUtility.HtmlEncode(blog.Title);
                        // URL and title are HTML-encoded so that quotes or angle brackets cannot
                        // break the attribute or the label markup.
                        Blogslist.Append("<div style='text-align:left'><label for='" + blogUrl + "'><input type='radio' class='blog' name='blog' id='" + blogUrl + "' title='" + WebUtility.HtmlEncode((blog.Title).Trim()) + "' />" + blogTitle + " - " + blogUrl + "</label></div><br />\n");
                    }

                    content.Navigate(Globals.GetFilePath(@"addblog\bloglist.htm"));
                }
            }
        }

        private void GetWordpressBlog(Object sender, HtmlElementEventArgs args)
        {
            content.Navigate(Globals.GetFilePath(@"addblog\wordpresspass.htm"));
        }

        private void SubmitBloggerPass(string refresh_token, string success_token, string access_token)
        {

        }

        private void SubmitWordPressPass(Object sender, HtmlElementEventArgs args)
        {
            //get email, password and blogurl from html elements
            string emailid = content.Document.GetElementById("loginid").GetAttribute("value");
            string password = content.Document.GetElementById("password").GetAttribute("value");
            string url = content.Document.GetElementById("blogurl").GetAttribute("value");
            string title = content.Document.GetElementById("blogname").GetAttribute("value");
            //test the credentials
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                url = "http://" + url;

            // Stored before the test so the details are kept even if the test fails.
            Login = new LoginDetails() { Emailid = emailid, Password = password };
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Any exception thrown here is shown through showError, and the blog is not saved.
                VideoJeeter.VideoFenvarexLib.TestWordpressBlog(url, emailid, password);
            }
            catch (Exception mbe)
            {
                content.Document.InvokeScript("showError", new object[] { mbe.Message });
                this.Result = false;
                return;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            // save the blog into database
            VideoJeeter.VideoDB.SaveBlog(
                new VideoJeeter.VideoFenvarexLib.Blog()
                {
                    LoginID = emailid,
                    Password = password,
                    Url = url,
                    Title = title,
                    Type = Blogtype.Wordpress,
                    PostGap = 30,
                    AutoUpdate = true,
                    MaxPostCountDaily = 15,
                    PingSearch =true,
                    State = PostState.Immediate,
                    EmbedCode = VideoJeeter.Globals.EMBED_YOUTUBE,
                },false);
            // Reached only after the test passes and the blog is saved; the form then closes.
            this.Result = true;
            this.Close();
        }

        /// <summary>
        /// Carries the WordPress credentials between SubmitWordPressPass and FinishSubmitting.
        /// </summary>
        public struct LoginDetails
        {
            public string Emailid;
            public string Password;
        }
    }
}
