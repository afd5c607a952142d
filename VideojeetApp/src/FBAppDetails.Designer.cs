namespace VideojeetApp
{
    partial class FBAppDetails
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FBAppDetails));
            this.content = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // content
            // 
            this.content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.content.IsWebBrowserContextMenuEnabled = false;
            this.content.Location = new System.Drawing.Point(0, 0);
            this.content.Margin = new System.Windows.Forms.Padding(4);
            this.content.MinimumSize = new System.Drawing.Size(27, 25);
            this.content.Name = "content";
            this.content.ScriptErrorsSuppressed = true;
            this.content.ScrollBarsEnabled = false;
            this.content.Size = new System.Drawing.Size(684, 351);
            this.content.TabIndex = 3;
            this.content.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.content_DocumentCompleted);
            // 
            // FBAppDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 351);
            this.Controls.Add(this.content);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FBAppDetails";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FB App Details";
            this.Load += new System.EventHandler(this.FBAppDetails_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.WebBrowser content;
    }
}
