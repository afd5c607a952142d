/*
 * Reads the blogs from VideoDB into a list box, and for the selected blog shows its keywords, its
 * channels and one page of its unposted videos. Each button acts on the selected blog: it saves
 * the two lists, opens a dialog, starts a search, pages through the videos or queues a post. The
 * `blogs` field holds the blogs in the same order as the list box items, and `page` holds the
 * current 1-based page, which goes back to 1 whenever the selection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoJeeter;
using static VideoJeeter.VideoFenvarexLib;

namespace VideojeetApp
{
    /// <summary>
    /// Lists the blogs, with the selected blog's keywords and channels (one a line) and its
    /// unposted videos, VideoDB.PAGE_SIZE to a page, and opens the dialogs and jobs for it.
    /// </summary>
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Index i of this list matches item i of blogsList, so SelectedIndex can be used directly
        /// as an index into it.
        /// </summary>
        private List<Blog> blogs = new List<Blog>();
        private int page = 1;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The selected blog as stored now, so that no action saves dates the jobs have moved since.
        /// </summary>
        private Blog SelectedBlog
        {
            // SelectedIndex is -1 when nothing is selected, which gives null, and every handler
            // checks for null before it acts.
            get { return blogsList.SelectedIndex >= 0 ? VideoDB.GetBlog(blogs[blogsList.SelectedIndex].ID) : null; }
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {
            LoadBlogs();
        }

        private void LoadBlogs()
        {
            blogs = VideoDB.GetBlogs();
            blogsList.Items.Clear();
            foreach (Blog blog in blogs)
                blogsList.Items.Add(blog.Title + " - " + blog.Url);
            // Selecting index 0 raises SelectedIndexChanged, which shows that blog. With no blogs
            // nothing gets selected, so ShowBlog is called directly to empty the boxes and the
            // video list.
            if (blogs.Count > 0)
                blogsList.SelectedIndex = 0;
            else
                ShowBlog();
        }

        private void blogsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            page = 1;
            ShowBlog();
        }

        private void ShowBlog()
        {
            Blog blog = SelectedBlog;
            keywordsBox.Lines = blog == null ? new string[0] : VideoDB.GetBlogKeywords(blog.ID).ToArray();
            channelsBox.Lines = blog == null ? new string[0] : VideoDB.GetBlogChannels(blog.ID).ToArray();
            ShowVideos();
        }

        private void ShowVideos()
        {
            Blog blog = SelectedBlog;
            int count = blog == null ? 0 : VideoDB.GetUnpostedVideoCount(blog.ID);
            // Rounds up, and an empty list still counts as one page. With a page size of 20, 41
            // videos give (41 + 19) / 20 = 3 pages, and 0 videos give Math.Max(1, 0) = 1.
            int pages = Math.Max(1, (count + VideoDB.PAGE_SIZE - 1) / VideoDB.PAGE_SIZE);
            List<Video> videos = blog == null ? null : VideoDB.GetUnpostedVideos(blog.ID, page, VideoDB.PAGE_SIZE);

            videosList.Items.Clear();
            foreach (Video video in videos ?? new List<Video>())
                videosList.Items.Add(new ListViewItem(new[] { video.Title, video.CollectedOn.ToString("g") }) { Tag = video.ID });
            pageLabel.Text = "Page " + page + " of " + pages + ", " + count + " unposted";
            // These two flags are the only bounds on page: Previous works only above page 1, and
            // Next only below the last page.
            previousButton.Enabled = page > 1;
            nextButton.Enabled = page < pages;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            Blog blog = SelectedBlog;
            if (blog == null)
                return;
            // Lines are trimmed and blank lines dropped, so stray spaces or empty lines never
            // become keywords or channels.
            blog.Keywords = keywordsBox.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            blog.Channels = channelsBox.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            VideoDB.SaveBlog(blog, true);
        }

        private void addBlogButton_Click(object sender, EventArgs e)
        {
            using (AddBlog form = new AddBlog())
            {
                form.ShowDialog(this);
                // The blog list is reloaded only when the dialog reports success.
                if (form.Result)
                    LoadBlogs();
            }
        }

        private void twitterButton_Click(object sender, EventArgs e)
        {
            Blog blog = SelectedBlog;
            if (blog != null)
                using (ConnectTwitter form = new ConnectTwitter(blog))
                    form.ShowDialog(this);
        }

        private void facebookButton_Click(object sender, EventArgs e)
        {
            Blog blog = SelectedBlog;
            if (blog != null)
                using (FBAppDetails form = new FBAppDetails(blog))
                    form.ShowDialog(this);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            Blog blog = SelectedBlog;
            if (blog == null)
                return;
            // LoadBlogs then selects the first remaining blog, or clears the view if none are
            // left.
            VideoDB.DeleteBlog(blog.ID);
            LoadBlogs();
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            Blog blog = SelectedBlog;
            if (blog != null)
                VideoFenvarexLib.SearchForBlogUpdates(blog);
        }

        private void topButton_Click(object sender, EventArgs e)
        {
            Blog blog = SelectedBlog;
            if (blog != null)
                VideoFenvarexLib.SearchForTopVids(blog);
        }

        private void updateButton_Click(object sender, EventArgs e)
        {
            new Updater(Globals.GetAppPath()).CheckUpdate();
        }

        private void previousButton_Click(object sender, EventArgs e)
        {
            page--;
            ShowVideos();
        }

        private void nextButton_Click(object sender, EventArgs e)
        {
            page++;
            ShowVideos();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            ShowVideos();
        }

        /// <summary>
        /// Queues the selected video's post on the thread pool with its id.
        /// </summary>
        private void postButton_Click(object sender, EventArgs e)
        {
            if (videosList.SelectedItems.Count > 0)
                ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerPoster.MakePost), videosList.SelectedItems[0].Tag);
        }
    }
}
