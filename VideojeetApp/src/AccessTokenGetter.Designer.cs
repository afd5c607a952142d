namespace VideojeetApp
{
    partial class AccessTokenGetter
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
            this.content = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // content
            // 
            this.content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.content.Location = new System.Drawing.Point(0, 0);
            this.content.MinimumSize = new System.Drawing.Size(20, 20);
            this.content.Name = "content";
            this.content.ScrollBarsEnabled = false;
            this.content.Size = new System.Drawing.Size(1098, 586);
            this.content.TabIndex = 0;
            this.content.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.content_Navigated);
            this.content.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.content_Navigating);
            // 
            // AccessTokenGetter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1098, 586);
            this.Controls.Add(this.content);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccessTokenGetter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Get Your Access Token";
            this.Shown += new System.EventHandler(this.AccessTokenGetter_Shown);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser content;
    }
}
