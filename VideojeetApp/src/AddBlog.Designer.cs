namespace VideojeetApp
{
    partial class AddBlog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddBlog));
            this.content = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // content
            // 
            this.content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.content.IsWebBrowserContextMenuEnabled = false;
            this.content.Location = new System.Drawing.Point(0, 0);
            this.content.MinimumSize = new System.Drawing.Size(20, 20);
            this.content.Name = "content";
            this.content.ScriptErrorsSuppressed = true;
            this.content.ScrollBarsEnabled = false;
            this.content.Size = new System.Drawing.Size(703, 353);
            this.content.TabIndex = 2;
            this.content.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.content_DocumentCompleted);
            // 
            // AddBlog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(703, 353);
            this.Controls.Add(this.content);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddBlog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add a new blog";
            this.Load += new System.EventHandler(this.AddBlog_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser content;
    }
}
