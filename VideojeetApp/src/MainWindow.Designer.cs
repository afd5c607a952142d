namespace VideojeetApp
{
    partial class MainWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.blogsList = new System.Windows.Forms.ListBox();
            this.keywordsLabel = new System.Windows.Forms.Label();
            this.keywordsBox = new System.Windows.Forms.TextBox();
            this.channelsLabel = new System.Windows.Forms.Label();
            this.channelsBox = new System.Windows.Forms.TextBox();
            this.videosList = new System.Windows.Forms.ListView();
            this.titleColumn = new System.Windows.Forms.ColumnHeader();
            this.collectedColumn = new System.Windows.Forms.ColumnHeader();
            this.pageLabel = new System.Windows.Forms.Label();
            this.addBlogButton = new System.Windows.Forms.Button();
            this.twitterButton = new System.Windows.Forms.Button();
            this.facebookButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.searchButton = new System.Windows.Forms.Button();
            this.topButton = new System.Windows.Forms.Button();
            this.updateButton = new System.Windows.Forms.Button();
            this.previousButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.refreshButton = new System.Windows.Forms.Button();
            this.postButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // blogsList
            // 
            this.blogsList.Location = new System.Drawing.Point(12, 12);
            this.blogsList.Name = "blogsList";
            this.blogsList.Size = new System.Drawing.Size(156, 251);
            this.blogsList.SelectedIndexChanged += new System.EventHandler(this.blogsList_SelectedIndexChanged);
            // 
            // keywordsLabel
            // 
            this.keywordsLabel.Location = new System.Drawing.Point(190, 12);
            this.keywordsLabel.Name = "keywordsLabel";
            this.keywordsLabel.Size = new System.Drawing.Size(250, 16);
            this.keywordsLabel.Text = "Keywords, one a line";
            // 
            // keywordsBox
            // 
            this.keywordsBox.Location = new System.Drawing.Point(190, 31);
            this.keywordsBox.Multiline = true;
            this.keywordsBox.Name = "keywordsBox";
            this.keywordsBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.keywordsBox.Size = new System.Drawing.Size(250, 232);
            // 
            // channelsLabel
            // 
            this.channelsLabel.Location = new System.Drawing.Point(452, 12);
            this.channelsLabel.Name = "channelsLabel";
            this.channelsLabel.Size = new System.Drawing.Size(235, 16);
            this.channelsLabel.Text = "YouTube channels, one a line";
            // 
            // channelsBox
            // 
            this.channelsBox.Location = new System.Drawing.Point(452, 31);
            this.channelsBox.Multiline = true;
            this.channelsBox.Name = "channelsBox";
            this.channelsBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.channelsBox.Size = new System.Drawing.Size(235, 232);
            // 
            // videosList
            // 
            this.videosList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.titleColumn, this.collectedColumn });
            this.videosList.FullRowSelect = true;
            this.videosList.Location = new System.Drawing.Point(190, 307);
            this.videosList.MultiSelect = false;
            this.videosList.Name = "videosList";
            this.videosList.Size = new System.Drawing.Size(497, 207);
            this.videosList.View = System.Windows.Forms.View.Details;
            // 
            // titleColumn
            // 
            this.titleColumn.Text = "Unposted video";
            this.titleColumn.Width = 360;
            // 
            // collectedColumn
            // 
            this.collectedColumn.Text = "Collected";
            this.collectedColumn.Width = 120;
            // 
            // pageLabel
            // 
            this.pageLabel.Location = new System.Drawing.Point(433, 525);
            this.pageLabel.Name = "pageLabel";
            this.pageLabel.Size = new System.Drawing.Size(173, 16);
            // 
            // addBlogButton
            // 
            this.addBlogButton.Location = new System.Drawing.Point(12, 270);
            this.addBlogButton.Name = "addBlogButton";
            this.addBlogButton.Size = new System.Drawing.Size(75, 23);
            this.addBlogButton.Text = "Add blog";
            this.addBlogButton.Click += new System.EventHandler(this.addBlogButton_Click);
            // 
            // twitterButton
            // 
            this.twitterButton.Location = new System.Drawing.Point(12, 299);
            this.twitterButton.Name = "twitterButton";
            this.twitterButton.Size = new System.Drawing.Size(75, 23);
            this.twitterButton.Text = "Twitter";
            this.twitterButton.Click += new System.EventHandler(this.twitterButton_Click);
            // 
            // facebookButton
            // 
            this.facebookButton.Location = new System.Drawing.Point(93, 299);
            this.facebookButton.Name = "facebookButton";
            this.facebookButton.Size = new System.Drawing.Size(75, 23);
            this.facebookButton.Text = "Facebook";
            this.facebookButton.Click += new System.EventHandler(this.facebookButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Location = new System.Drawing.Point(93, 270);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.Text = "Delete";
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(190, 270);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(95, 23);
            this.saveButton.Text = "Save keywords";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // searchButton
            // 
            this.searchButton.Location = new System.Drawing.Point(290, 270);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(75, 23);
            this.searchButton.Text = "Search now";
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // topButton
            // 
            this.topButton.Location = new System.Drawing.Point(371, 270);
            this.topButton.Name = "topButton";
            this.topButton.Size = new System.Drawing.Size(75, 23);
            this.topButton.Text = "Top videos";
            this.topButton.Click += new System.EventHandler(this.topButton_Click);
            // 
            // updateButton
            // 
            this.updateButton.Location = new System.Drawing.Point(452, 270);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(120, 23);
            this.updateButton.Text = "Check for updates";
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // previousButton
            // 
            this.previousButton.Location = new System.Drawing.Point(190, 520);
            this.previousButton.Name = "previousButton";
            this.previousButton.Size = new System.Drawing.Size(75, 23);
            this.previousButton.Text = "Previous";
            this.previousButton.Click += new System.EventHandler(this.previousButton_Click);
            // 
            // nextButton
            // 
            this.nextButton.Location = new System.Drawing.Point(271, 520);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(75, 23);
            this.nextButton.Text = "Next";
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // refreshButton
            // 
            this.refreshButton.Location = new System.Drawing.Point(352, 520);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(75, 23);
            this.refreshButton.Text = "Refresh";
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // postButton
            // 
            this.postButton.Location = new System.Drawing.Point(612, 520);
            this.postButton.Name = "postButton";
            this.postButton.Size = new System.Drawing.Size(75, 23);
            this.postButton.Text = "Post";
            this.postButton.Click += new System.EventHandler(this.postButton_Click);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(699, 555);
            this.Controls.Add(this.blogsList);
            this.Controls.Add(this.keywordsLabel);
            this.Controls.Add(this.keywordsBox);
            this.Controls.Add(this.channelsLabel);
            this.Controls.Add(this.channelsBox);
            this.Controls.Add(this.videosList);
            this.Controls.Add(this.pageLabel);
            this.Controls.Add(this.addBlogButton);
            this.Controls.Add(this.twitterButton);
            this.Controls.Add(this.facebookButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.topButton);
            this.Controls.Add(this.updateButton);
            this.Controls.Add(this.previousButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.postButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Video Jeet";
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox blogsList;
        private System.Windows.Forms.Label keywordsLabel;
        private System.Windows.Forms.TextBox keywordsBox;
        private System.Windows.Forms.Label channelsLabel;
        private System.Windows.Forms.TextBox channelsBox;
        private System.Windows.Forms.ListView videosList;
        private System.Windows.Forms.ColumnHeader titleColumn;
        private System.Windows.Forms.ColumnHeader collectedColumn;
        private System.Windows.Forms.Label pageLabel;
        private System.Windows.Forms.Button addBlogButton;
        private System.Windows.Forms.Button twitterButton;
        private System.Windows.Forms.Button facebookButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button searchButton;
        private System.Windows.Forms.Button topButton;
        private System.Windows.Forms.Button updateButton;
        private System.Windows.Forms.Button previousButton;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.Button postButton;
    }
}
