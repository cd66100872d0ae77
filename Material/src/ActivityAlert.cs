using System;
using System.Drawing;
using System.Windows.Forms;

namespace Material
{
    /// <summary>
    /// A short notice of the activity window (download succeeded / failed): a title, a message and an OK button,
    /// in the colours of ActivityMessageBox.
    /// </summary>
    public class ActivityAlert : Form
    {
        public ActivityAlert(string title, string message)
        {
            Label laTitle = new Label();
            laTitle.Text = title;
            laTitle.Dock = DockStyle.Top;
            laTitle.Height = 36;
            laTitle.TextAlign = ContentAlignment.MiddleCenter;
            laTitle.BackColor = Color.FromArgb(46, 46, 46);
            laTitle.ForeColor = Color.White;
            laTitle.Font = new Font("微软雅黑", 11F);

            Label laMessage = new Label();
            laMessage.Text = message;
            laMessage.Dock = DockStyle.Fill;
            laMessage.TextAlign = ContentAlignment.MiddleCenter;
            laMessage.ForeColor = Color.Black;
            laMessage.Font = new Font("微软雅黑", 10F);

            Button btnOk = new Button();
            btnOk.Text = "确定";
            btnOk.Dock = DockStyle.Bottom;
            btnOk.Height = 36;
            btnOk.FlatStyle = FlatStyle.Flat;
            btnOk.BackColor = Color.FromArgb(255, 161, 1);
            btnOk.ForeColor = Color.White;
            btnOk.DialogResult = DialogResult.OK;

            Controls.Add(laMessage);
            Controls.Add(laTitle);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            Text = title;
            ClientSize = new Size(360, 160);
            BackColor = Color.FromArgb(236, 236, 236);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            TopMost = true;
        }
    }
}
