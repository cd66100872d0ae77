/*
 * Shows a borderless, top-most detail dialog for the role whose id is in gid, lays its properties
 * out as a two-column table, adds a custom scrollbar when the table is taller than its viewport,
 * and downloads the role file. Load creates the TableLayoutPanel, then InitFieldName fetches the
 * detail and calls AddRow once per property, which adds to the realHeight total. InitCustomScroll
 * then compares realHeight with pnlBody's height to attach or remove the bar. Scrollbar values
 * 0–100 are mapped to the table's vertical offset in ChangeLocation. The download is started by
 * the button, whose Tag carries the file name, and Activity's progress and completion events
 * rewrite the button caption through Invoke.
 */
using Material.Common;
using Material.Data;
using Material.Logic;
using Material.Properties;
using Material.Proxy;
using Material.UI.Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Material
{
    public partial class ActivityMessageBox : Form
    {
        /// <summary>
        /// Set true while the pointer is over pnlBody or the table, and false when it leaves
        /// either.
        /// </summary>
        bool isCanScoll = false;
        /// <summary>
        /// Scrollbar value before the latest wheel-driven change; ValueChanged uses it as the start
        /// point when moving the table.
        /// </summary>
        int oldValue = 0;
        /// <summary>
        /// True after a drag (ScrollEvent) so ValueChanged does not move the table a second time;
        /// the wheel handler and InitCustomScroll clear it.
        /// </summary>
        private bool isScroll = false;
        private UCVScrollBar m_ScrollBar;
        /// <summary>
        /// Role id read by Load through InitFieldName and by the download, so it must be assigned
        /// before the form is shown.
        /// </summary>
        public int gid;
        /// <summary>
        /// Running total of the fractional pixels lost when ChangeLocation truncates the offset to
        /// an int; each whole pixel collected is subtracted from the offset.
        /// </summary>
        double tempOffset = 0;
        Hashtable FieldDescription = new Hashtable { };
        TableLayoutPanel tlpBody;
        /// <summary>
        /// Font point size for all cells; it also drives text box heights (twice this per line).
        /// </summary>
        int fontHeight = 10;
        int marginTop = 6;
        /// <summary>
        /// Total table width, split 20% for titles (124 px) and 80% for contents (496 px).
        /// </summary>
        int tableWidth = 620;
        /// <summary>
        /// Sum of all row-group heights plus a 20 px tail, used as the scrollable content height.
        /// </summary>
        int realHeight = 0;
        string fontName = "微软雅黑";
        public const int GWL_STYLE = -16;
        public const int WS_DISABLED = 0x8000000;
        [DllImport("user32.dll ", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(
            IntPtr hWnd,                // window handle
            int nIndex,                 // offset of value to set
            int wndproc
            // value to set
        );
        [DllImport("user32.dll ", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(
                 IntPtr hWnd,                // window handle
                 int nIndex                  // offset of value to retrieve
                 // value to retrieve
        );
        /// <summary>
        /// Flips the Win32 WS_DISABLED style bit on the control's handle: it reads the current
        /// style, masks the bit out to enable, and adds it to disable.
        /// </summary>
        public static void SetControlEnabled(Control c, bool enabled)
        {
            if (enabled)
            {
                SetWindowLong(c.Handle, ActivityMessageBox.GWL_STYLE, ~ActivityMessageBox.WS_DISABLED & ActivityMessageBox.GetWindowLong(c.Handle, ActivityMessageBox.GWL_STYLE));
            }
            else
            {
                SetWindowLong(c.Handle, ActivityMessageBox.GWL_STYLE, ActivityMessageBox.WS_DISABLED + ActivityMessageBox.GetWindowLong(c.Handle, ActivityMessageBox.GWL_STYLE));
            }
        }
        public ActivityMessageBox()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns false after an error box when the lookup yields null, leaving the download
        /// button disabled. Otherwise it stores the file name in the button's Tag for
        /// btnDownload_Click and adds one row group per RoleProperty entry.
        /// </summary>
        private bool InitFieldName()
        {
            Material.Logic.Activity _activity = new Material.Logic.Activity();
            ActivityLoveRole role = _activity.GetActivityLoveRoleDetail(gid);
            if (role == null)
            {
                MessageBox.Show("服务器接口错误");
                return false;
            }
            btnDownload.Tag = role.FileName;
            btnDownload.Enabled = true;
            for (int i = 0; i < role.RoleProperty.Count; i++)
            {
                // Each entry must hold a "title" value and a "content" value that is a
                // List<string>; any other content type throws at this cast.
                AddRow(role.RoleProperty[i]["title"].ToString(), (List<string>)role.RoleProperty[i]["content"]);
            }
            // Extra space so the scroll range reaches a little past the last row.
            realHeight += 20;
            return true;
        }
        /// <summary>
        /// Paints title cells (column 0) in the same gray as the title text boxes and content cells
        /// in white.
        /// </summary>
        private void OnCellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            if (e.Column == 0)
            {
                Graphics g = e.Graphics;
                Rectangle r = e.CellBounds;
                g.FillRectangle(new SolidBrush(Color.FromArgb(0xff, 0xec, 0xec, 0xec)), r);
            }
            else
            {
                Graphics g = e.Graphics;
                Rectangle r = e.CellBounds;
                g.FillRectangle(Brushes.White, r);
            }
        }
        private List<Hashtable> DataFormat(ActivityLoveRole data, List<string> map)
        {
            List<Hashtable> result = new List<Hashtable>();
            Type table = data.GetType();
            for (int i = 0; i < map.Count; i++)
            {
                string[] fieldInfo = map[i].Split(',');

            }
            return result;
        }
        /// <summary>
        /// Adds one row group: a title cell in column 0 spanning content.Count rows and one panel
        /// per content string in column 1. Single-line strings stay as TextBoxes; longer ones are
        /// rendered to a bitmap and cropped. Both the table height and realHeight grow by the sum
        /// of the panel heights. The content list must be non-empty because panels[0] is read.
        /// </summary>
        public void AddRow(string title, List<string> content)
        {
            List<Panel> panels = new List<Panel>();
            int rowHeight = 0;
            for (int i = 0; i < content.Count; i++)
            {
                TextBox tbxTemp = new TextBox();
                tbxTemp.Font = new Font(fontName, fontHeight);
                tbxTemp.ForeColor = Color.Black;
                // 620 * 0.8 - 20 = 476 px of text width.
                int width = (int)(tableWidth * 0.8f) - 20;
                // Estimated single-line pixel width of the text, not a height.
                int ctheight = (int)GetFontSize(content[i]);
                tbxTemp.Width = width;
                tbxTemp.Multiline = true;
                tbxTemp.Text = content[i];
                string text = content[i].Replace("\r", "");
                int tbxRowNum = text.Split('\n').Length;
                // Wrapped line estimate, e.g. a measured width of 1000 over 476 gives ceil(2.1) =
                // 3.
                int lines = (int)Math.Ceiling((decimal)((float)ctheight / (float)width));
                // Takes the larger of the wrap estimate and the number of explicit text lines.
                lines = Math.Max(lines, tbxTemp.Lines.Length);
                // 20 px per line with a two-line minimum: 1 line gives 40, 3 lines give 60.
                tbxTemp.Height = (int)(fontHeight * 2f) * (lines > 1 ? lines : 2);
                tbxTemp.BorderStyle = BorderStyle.None;
                tbxTemp.Margin = new Padding(0);
                tbxTemp.ReadOnly = true;
                tbxTemp.Cursor = Cursors.Arrow;
                tbxTemp.Enabled = false;
                tbxTemp.BackColor = Color.White;
                tbxTemp.ForeColor = Color.Black;
                Panel p = new Panel();
                int h = 0;
                // A single line keeps the live TextBox, nudged down 3 px.
                if (lines <= 1)
                {
                    tbxTemp.Location = new Point(tbxTemp.Location.X, tbxTemp.Location.Y + 3);
                    p.Controls.Add(tbxTemp);
                    h = tbxTemp.Height;
                }
                else
                {
                    // Multi-line text is drawn to a bitmap shown in a PictureBox whose height
                    // ResizeBitmap trims to the visible text.
                    Bitmap bitmap = new Bitmap(tbxTemp.Width, tbxTemp.Height);
                    tbxTemp.DrawToBitmap(bitmap, new Rectangle(new Point(0, 0), tbxTemp.Size));
                    PictureBox pb = new PictureBox();
                    pb.Size = new Size(bitmap.Size.Width, ResizeBitmap(bitmap));
                    pb.BorderStyle = BorderStyle.None;
                    pb.Image = Image.FromHbitmap(bitmap.GetHbitmap());
                    p.Controls.Add(pb);
                    h = pb.Size.Height;
                }
                p.Width = tbxTemp.Width + marginTop * 2;
                // Only a one-line cell skips the 12 px of extra bottom space.
                p.Height = (lines == 1) ? h : h + 12;
                p.Margin = new Padding(marginTop);
                p.Padding = new Padding(0);
                p.BackColor = Color.White;
                rowHeight += p.Height;
                panels.Add(p);
            }

            TextBox label = new TextBox();
            label.Width = (int)(tableWidth * 0.2f);
            label.TextAlign = HorizontalAlignment.Center;
            // 10 / 0.625 * 1.2 = 19.2, so the title box is 19 px tall.
            label.Height = (int)(fontHeight / (5 / 8f) * 1.2f);
            label.Font = new Font(fontName, fontHeight);
            label.ForeColor = Color.Black;
            label.Multiline = true;
            label.Text = title;
            label.Margin = new Padding(0);
            label.BorderStyle = BorderStyle.None;
            label.BackColor = Color.FromArgb(0xff, 0xec, 0xec, 0xec);
            label.ReadOnly = true;
            label.Cursor = Cursors.Arrow;
            label.TabStop = false;
            label.Enabled = false;
            TextBox tbxTitle = label;
            Panel pnl = new Panel();
            pnl.Controls.Add(tbxTitle);
            pnl.Width = tbxTitle.Width;
            // Temporary height; the title panel is resized to the full group height once its row
            // span is set.
            pnl.Height = Math.Max(panels[0].Height, tbxTitle.Height);
            tbxTitle.Location = new Point(0, (pnl.Height) / 2 - tbxTitle.Height / 2);
            pnl.Margin = new Padding(0);
            pnl.Padding = new Padding(0);
            tlpBody.Width = tableWidth;
            pnlBody.Width = tableWidth;
            tlpBody.Height += rowHeight;
            realHeight += rowHeight;
            // The first free row, so this group starts below all earlier groups.
            int rowCount = tlpBody.RowCount;
            tlpBody.RowCount += content.Count;
            tlpBody.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            tlpBody.AutoSize = true;
            tlpBody.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tlpBody.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, (int)(tableWidth * 0.2f)));
            tlpBody.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, (int)(tableWidth * 0.8f)));
            for (int i = 0; i < content.Count; i++)
            {
                // Absolute row heights equal the prebuilt panel heights, so rows match their
                // content exactly.
                tlpBody.RowStyles.Add(new RowStyle(SizeType.Absolute, panels[i].Height));
            }
            tlpBody.Controls.Add(pnl, 0, rowCount);
            for (int i = 0; i < content.Count; i++)
            {
                tlpBody.Controls.Add(panels[i], 1, rowCount + i);
            }
            // Spans the title over the whole group, then stretches it to rowHeight and recenters
            // the title box vertically.
            tlpBody.SetRowSpan(pnl, content.Count);
            pnl.Size = new Size(pnl.Width, rowHeight);
            tbxTitle.Location = new Point(0, (pnl.Height) / 2 - tbxTitle.Height / 2);
            Console.WriteLine("Table Height:" + realHeight.ToString());
            Console.WriteLine("Panel Height:" + pnlBody.Height.ToString());
            tlpBody.Refresh();
        }
        /// <summary>
        /// Measured string width plus 8 px per character, e.g. a 10-character string measuring 100
        /// px gives 180.
        /// </summary>
        private float GetFontSize(string content)
        {
            Graphics g = this.CreateGraphics();
            return g.MeasureString(content, new Font(fontName, fontHeight, FontStyle.Regular)).Width + 8f * content.Length;
        }
        /// <summary>
        /// If realHeight exceeds pnlBody's height (300 from Load), this widens pnlBody by 9 px for
        /// the 8 px bar and creates or reattaches the bar with range 0–100. Otherwise it resets the
        /// value and detaches the bar.
        /// </summary>
        private void InitCustomScroll()
        {
            int localInt_0 = realHeight;
            if ((realHeight) > pnlBody.Height)
            {
                pnlBody.Width = tlpBody.Width + 9;

                if (m_ScrollBar == null)
                {
                    m_ScrollBar = new UCVScrollBar();
                    m_ScrollBar.Width = 8;
                    m_ScrollBar.Height = pnlBody.Height;
                    m_ScrollBar.MaximumSize = new Size(8, pnlBody.Height);
                    m_ScrollBar.Maximum = 100;
                    m_ScrollBar.Minimum = 0;
                    m_ScrollBar.Location = (new Point(pnlBody.Width - 9, 0));
                    m_ScrollBar.Dock = DockStyle.Right;
                    m_ScrollBar.ChannelColor = Color.FromArgb(Convert.ToInt32("ed", 16), Convert.ToInt32("ed", 16), Convert.ToInt32("ed", 16));
                    m_ScrollBar.ScrollEvent += m_ScrollBar_Scroll;
                    m_ScrollBar.ValueChanged += m_ScrollBar_ValueChanged;
                    m_ScrollBar.Name = "ucsActivityDetail";
                    pnlBody.Controls.Add(m_ScrollBar);
                    m_ScrollBar.BringToFront();
                    // Handlers are wired only when the bar is first created, so later calls do not
                    // subscribe them twice.
                    tlpBody.MouseWheel += FlowLayoutPanel1_MouseWheel;
                    tlpBody.MouseEnter += FlpUIInterface_MouseEnter;
                    tlpBody.MouseLeave += FlpUIInterface_MouseLeave;
                    MouseWheel += new MouseEventHandler(FlowLayoutPanel1_MouseWheel);
                }
                else
                {
                    m_ScrollBar.Location = new Point(pnlBody.Width - 9, 0);
                    // Re-adds the existing bar only if pnlBody no longer holds a child with its
                    // name.
                    if (pnlBody.Controls.Find("ucsActivityDetail", false).Length == 0)
                        pnlBody.Controls.Add(m_ScrollBar);
                    m_ScrollBar.BringToFront();
                }

                m_ScrollBar.SetThumbHeight(localInt_0);
            }
            else
            {
                if (m_ScrollBar != null)
                {
                    isScroll = false;
                    m_ScrollBar.Value = 0;
                }
                pnlBody.Controls.Remove(m_ScrollBar);
                pnlBody.Width = tlpBody.Width;
            }
        }

        /// <summary>
        /// Drag path: it flags isScroll so the resulting ValueChanged is ignored, and moves by the
        /// event's own old and new values.
        /// </summary>
        private void m_ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            isScroll = true;
            ChangeLocation(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Wheel path: it moves from the remembered oldValue, then records the new value as the
        /// next start.
        /// </summary>
        private void m_ScrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (!isScroll)
            {
                ChangeLocation(oldValue, m_ScrollBar.Value);
                oldValue = m_ScrollBar.Value;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Releases mouse capture and sends WM_NCLBUTTONDOWN with HTCAPTION to the form itself, so
        /// a left press on the title panel drags the borderless window.
        /// </summary>
        private void pnlTitle_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Program.ReleaseCapture();
                Program.SendMessage(Handle, 0xA1, 0x2, 0);
            }
        }

        /// <summary>
        /// Acts only while the bar is attached. A downward notch (negative delta) adds 5 and an
        /// upward notch subtracts 5, each step raising ValueChanged.
        /// </summary>
        private void FlowLayoutPanel1_MouseWheel(object sender, MouseEventArgs e)
        {
            if (m_ScrollBar != null && pnlBody.Controls.Contains(m_ScrollBar))
            {
                isScroll = false;
                oldValue = m_ScrollBar.Value;
                if (e.Delta < 0)
                {
                    if (m_ScrollBar.Value < 100)
                    {
                        m_ScrollBar.Value += 5;
                    }
                }
                else
                {
                    if (m_ScrollBar.Value > 0)
                    {
                        m_ScrollBar.Value -= 5;
                    }
                }
            }
        }

        private void FlpUIInterface_MouseLeave(object sender, EventArgs e)
        {
            isCanScoll = false;
        }

        private void FlpUIInterface_MouseEnter(object sender, EventArgs e)
        {
            isCanScoll = true;
        }

        /// <summary>
        /// Each scroll unit equals (realHeight - pnlBody.Height) / 100 px. With realHeight 623 that
        /// is 3.23 px, so a 5-step wheel move from Y 0 gives -16.15. The int cast makes that -16
        /// and leaves 0.15 in tempOffset; once fractions reach 1, a whole extra pixel is
        /// subtracted. Offsets above 0, or a return to value 0, snap the table back to the top and
        /// clear the fraction.
        /// </summary>
        private void ChangeLocation(int oldValue, int newValue)
        {
            double offset = tlpBody.Location.Y - (newValue - oldValue) * ((realHeight - pnlBody.Height) / 100d);
            if (newValue - oldValue > 0)
            {
                tempOffset += Math.Abs(offset - Math.Ceiling(offset));
            }
            else
            {
                tempOffset += Math.Abs(Math.Floor(offset) - offset);
            }
            if (tempOffset >= 1)
            {
                offset -= 1;
                tempOffset -= 1;
            }
            if (offset > 0 || (newValue == 0 && offset < 0))
            {
                offset = 0;
                tempOffset = 0;
            }
            if (newValue == 91)
            {
                tempOffset = 0;
            }
            Debug.WriteLine("Moveset:" + offset.ToString() + " Height:" + realHeight.ToString());
            tlpBody.Location = new Point(0, (int)offset);
        }

        /// <summary>
        /// Hover swaps the exit icon and MouseLeave restores it.
        /// </summary>
        private void pnlExit_MouseEnter(object sender, EventArgs e)
        {
            pnlExit.BackgroundImage = Resources.Exit2;
        }

        private void pnlExit_MouseLeave(object sender, EventArgs e)
        {
            pnlExit.BackgroundImage = Resources.Exit1;
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it with OK.
        /// </summary>
        private void pnlExit_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void pnlBody_MouseEnter(object sender, EventArgs e)
        {
            isCanScoll = true;
        }

        private void pnlBody_MouseLeave(object sender, EventArgs e)
        {
            isCanScoll = false;
        }

        /// <summary>
        /// Always ensures the save folder exists first. Unless the caption is the open-folder one,
        /// the click disables the button, subscribes progress and completion handlers on a new
        /// Activity and starts GetRoleStream. A thrown exception shows a failure alert and
        /// re-enables the button; the completion handler later sets the caption that decides the
        /// next click.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            string local_0 = UiFunctions.GetNewNamePath(UiFunctions.GetSaveFloder("half"));
            if (!Directory.Exists(local_0))
                Directory.CreateDirectory(local_0);
            Console.WriteLine("Path:" + local_0);
            // The button caption serves as state: the caption set after a successful download
            // opens the save folder, and any other caption (first or retry) starts a download.
            if (btnDownload.Text != "打开文件夹")
            {
                btnDownload.Enabled = false;
                try
                {
                    // Path.GetFileName keeps only the file part of the stored name.
                    string filePath = local_0 + Path.GetFileName(btnDownload.Tag.ToString());
                    btnDownload.Text = "下载中...";
                    btnDownload.ForeColor = Color.White;
                    var _act = new Material.Logic.Activity();
                    _act.Downloading += _act_Downloading;
                    _act.Downloaded += _act_Downloaded;
                    _act.GetRoleStream(gid, filePath);
                }
                catch (Exception)
                {
                    new ActivityAlert("下载失败", "等一会再试试！").ShowDialog();
                    btnDownload.Enabled = true;
                    Utils.DonwPiont(Program._userSessionKeyValues);
                }
            }
            else
            {
                Process.Start("Explorer.exe", local_0);
            }

        }

        /// <summary>
        /// Success needs both a positive size and HTTP 200. UI work is done through Invoke on the
        /// form's thread. Success sets the open-folder caption, so the next click opens Explorer.
        /// Failure sets a retry caption, so the next click downloads again.
        /// </summary>
        void _act_Downloaded(object sender, Material.Logic.DownloadEventArgs e)
        {
            if (e.Size > 0 && e.Code == HttpStatusCode.OK)
            {
                this.Invoke(new EventHandler((c, d) =>
                {
                    if (e.IsPercentage) btnDownload.Text = "已下载：100%";
                    new ActivityAlert("下载成功", string.Format("您已经成功的将【{0}】下载到本地中！", btnDownload.Tag.ToString())).ShowDialog();
                    btnDownload.Enabled = true;
                    btnDownload.Text = "打开文件夹";
                }));
            }
            else
            {
                this.Invoke(new EventHandler((c, d) =>
                {
                    new ActivityAlert("下载失败", string.Format("下载失败，请重试！")).ShowDialog();
                    btnDownload.Enabled = true;
                    btnDownload.Text = "重新下载";
                    Utils.DonwPiont(Program._userSessionKeyValues);
                }));
            }

        }

        /// <summary>
        /// Ignores zero sizes. It shows a percentage when IsPercentage is set, otherwise thousands
        /// of bytes, e.g. 153600 gives "153K".
        /// </summary>
        private void _act_Downloading(object sender, Material.Logic.DownloadEventArgs e)
        {
            if (e.Size > 0)
            {
                this.Invoke(new EventHandler((c, d) =>
                {
                    btnDownload.Text = "已下载：" + (e.IsPercentage ? e.Size.ToString() + "%" : (e.Size / 1000).ToString() + "K");
                }));
            }
        }

        /// <summary>
        /// Order matters: tlpBody must exist before InitFieldName calls AddRow, and pnlBody's
        /// height must be fixed before InitCustomScroll compares it with realHeight.
        /// </summary>
        private void ActivityMessageBox_Load(object sender, EventArgs e)
        {
            m_ScrollBar = null;
            TopLevel = true;
            tlpBody = new TableLayoutPanel();
            this.pnlBody.SuspendLayout();
            this.pnlBody.Controls.Add(tlpBody);
            this.pnlBody.ResumeLayout(false);
            tlpBody.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tlpBody.Location = new Point(0, 0);
            tlpBody.Name = "tableLayoutPanel1";
            tlpBody.Size = new Size(tableWidth, 10);
            tlpBody.TabIndex = 0;
            tlpBody.CellPaint += new TableLayoutCellPaintEventHandler(OnCellPaint);
            tlpBody.ColumnStyles.Clear();
            tlpBody.RowStyles.Clear();
            tlpBody.ColumnCount = 2;
            tlpBody.Location = new Point(0, 0);
            tlpBody.BringToFront();
            tlpBody.SuspendLayout();
            // Fixes the viewport at 300 px, replacing the designer height; this is the height
            // realHeight is compared against.
            pnlBody.Height = 300;
            InitFieldName();
            tlpBody.ResumeLayout(false);
            InitCustomScroll();
        }
        /// <summary>
        /// 重新设置图片高度进行裁剪
        /// </summary>
        /// <param name="bmp">图片</param>
        /// <returns></returns>
        private int ResizeBitmap(Bitmap bmp)
        {
            // Scans rows top-down. Rows before the first one holding a non-white pixel are not
            // counted. After that, it counts consecutive all-white rows and remembers where each
            // white run starts, returning that start once a run passes 20 rows. E.g. with text in
            // rows 0–35, row 36 starts the run and at row 56 the count reaches 21, so 36 is
            // returned. A fully white image, or one with no such run, returns the full height.
            int oldHeightPosition = -1;
            int newHeightPosition = -1;
            int width = bmp.Width;
            int height = bmp.Height;

            int outNum = 0;
            bool heightCanOut = true;
            int i = 0;
            for (i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    Color color = bmp.GetPixel(j, i);
                    if (!(color.R == 0xff && color.G == 0xff && color.B == 0xff))
                    {
                        heightCanOut = false;
                        if (oldHeightPosition == -1)
                            oldHeightPosition = i;
                        break;
                    }
                    else
                    {
                        heightCanOut = true;
                    }
                }
                if (oldHeightPosition >= 0)
                {
                    if (heightCanOut == true)
                    {
                        outNum++;
                    }
                    else
                        outNum = 0;
                }
                if (outNum == 1)
                    newHeightPosition = i;
                if (outNum > 20)
                {
                    return newHeightPosition;
                }
            }
            return i;
        }
    }
}
