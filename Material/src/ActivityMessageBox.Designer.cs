namespace Material
{
    partial class ActivityMessageBox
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
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.pnlExit = new System.Windows.Forms.Panel();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.btnDownload = new System.Windows.Forms.Button();
            this.pnlBody = new System.Windows.Forms.Panel();
            this.pnlWindow = new System.Windows.Forms.Panel();
            this.pnlTitle.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlWindow.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.FromArgb(46, 46, 46);
            this.pnlTitle.Controls.Add(this.pnlExit);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(2, 2);
            this.pnlTitle.Margin = new System.Windows.Forms.Padding(5);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Padding = new System.Windows.Forms.Padding(5);
            this.pnlTitle.Size = new System.Drawing.Size(976, 57);
            this.pnlTitle.TabIndex = 1;
            this.pnlTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlTitle_MouseDown);
            // 
            // pnlExit
            // 
            this.pnlExit.BackColor = System.Drawing.Color.FromArgb(46, 46, 46);
            this.pnlExit.BackgroundImage = global::Material.Properties.Resources.Exit1;
            this.pnlExit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pnlExit.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlExit.Location = new System.Drawing.Point(914, 5);
            this.pnlExit.Name = "pnlExit";
            this.pnlExit.Size = new System.Drawing.Size(57, 47);
            this.pnlExit.TabIndex = 0;
            this.pnlExit.Click += new System.EventHandler(this.pnlExit_Click);
            this.pnlExit.MouseEnter += new System.EventHandler(this.pnlExit_MouseEnter);
            this.pnlExit.MouseLeave += new System.EventHandler(this.pnlExit_MouseLeave);
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = System.Drawing.Color.FromArgb(236, 236, 236);
            this.pnlMain.Controls.Add(this.btnDownload);
            this.pnlMain.Controls.Add(this.pnlBody);
            this.pnlMain.Location = new System.Drawing.Point(5, 58);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(973, 549);
            this.pnlMain.TabIndex = 5;
            // 
            // btnDownload
            // 
            this.btnDownload.BackColor = System.Drawing.Color.FromArgb(255, 161, 1);
            this.btnDownload.Enabled = false;
            this.btnDownload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDownload.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnDownload.ForeColor = System.Drawing.Color.White;
            this.btnDownload.Location = new System.Drawing.Point(362, 477);
            this.btnDownload.Margin = new System.Windows.Forms.Padding(0);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(263, 51);
            this.btnDownload.TabIndex = 5;
            this.btnDownload.Text = "下载";
            this.btnDownload.UseVisualStyleBackColor = false;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // pnlBody
            // 
            this.pnlBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlBody.BackColor = System.Drawing.Color.FromArgb(236, 236, 236);
            this.pnlBody.Location = new System.Drawing.Point(10, 10);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(942, 453);
            this.pnlBody.TabIndex = 4;
            this.pnlBody.MouseEnter += new System.EventHandler(this.pnlBody_MouseEnter);
            this.pnlBody.MouseLeave += new System.EventHandler(this.pnlBody_MouseLeave);
            // 
            // pnlWindow
            // 
            this.pnlWindow.BackColor = System.Drawing.Color.FromArgb(46, 46, 46);
            this.pnlWindow.Controls.Add(this.pnlTitle);
            this.pnlWindow.Controls.Add(this.pnlMain);
            this.pnlWindow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWindow.Location = new System.Drawing.Point(0, 0);
            this.pnlWindow.Margin = new System.Windows.Forms.Padding(4);
            this.pnlWindow.Name = "pnlWindow";
            this.pnlWindow.Padding = new System.Windows.Forms.Padding(2);
            this.pnlWindow.Size = new System.Drawing.Size(980, 611);
            this.pnlWindow.TabIndex = 1;
            // 
            // ActivityMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.ClientSize = new System.Drawing.Size(980, 611);
            this.Controls.Add(this.pnlWindow);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ActivityMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ActivityMessageBox";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ActivityMessageBox_Load);
            this.pnlTitle.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlWindow.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.Panel pnlWindow;
        private System.Windows.Forms.Panel pnlExit;
        private System.Windows.Forms.Button btnDownload;
    }
}
