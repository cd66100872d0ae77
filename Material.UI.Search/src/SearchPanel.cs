/*
 * A search box control: a text field, a type label with an arrow that opens a SearchTypeWindow
 * dropdown to pick between two search kinds, and a magnifier panel whose click (or the Enter key
 * in the text field) raises SearchMouseClickEvent to the host. The host then calls
 * SearchGoodsCount or SearchGoodsList, which run a query on the thread pool using the current
 * SearchText.Text and pick an endpoint from SysCache.CurrentSelectedType. The Open flag is set
 * when the dropdown is shown and cleared when a type is chosen, and the arrow's hover and press
 * images read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Material.Proxy;
using System.IO;
using Material.Common;
using System.Threading.Tasks;
using Material.Data;
namespace Material.UI.Search
{
    public partial class SearchPanel : UserControl
    {
        /// <summary>
        /// 0 shows the "  商品" label text; any other value shows "  部件".
        /// </summary>
        private int searchtypename = 0;
        /// <summary>
        /// Created once in the constructor and reused for every opening of the dropdown.
        /// </summary>
        private SearchTypeWindow SelectWindow = null;//下拉列表窗口
        private bool open = false;
        private bool searchconten = true;//判断是否是搜索内容
        public SearchPanel()
        {
            InitializeComponent();
            // The TypeOver subscription lets a choice made in the window update the label and
            // clear Open.
            SelectWindow = new SearchTypeWindow();
            SelectWindow.TypeOver += new SearchTypeWindow.Setover(SelectWindow_TypeOver);
        }

        /// <summary>
        /// The setter also rewrites the label, so a value set from outside stays in step with what
        /// is shown; for example, 5 gives "  部件".
        /// </summary>
        public int Searchtypename
        {
            get
            {
                return searchtypename;
            }
            set
            {
                searchtypename = value;
                if (searchtypename == 0)
                {
                    la_Searchname.Text = "  商品";
                }
                else
                {
                    la_Searchname.Text = "  部件";
                }
            }
        }
         

        /// <summary>
        /// true maps to type 0 and false to type 1. Open is cleared and the arrow goes back to its
        /// down image; the window itself is not hidden by this method.
        /// </summary>
        private void SelectWindow_TypeOver(bool type)
        {
            if (type)
            {
                la_Searchname.Text = "  商品";
                Searchtypename = 0;
            }
            else
            {
                la_Searchname.Text = "  部件";
                Searchtypename = 1;
            }
            Open = false;
            panel2.BackgroundImage = Properties.Resources.ScrollDownImage;
        }

        /// <summary>
        /// The cast runs on the calling thread, so an argument that is not a Category throws there,
        /// while null passes the cast and the task yields 0.
        /// </summary>
        public Task<int> SearchGoodsCount(object categoryObject, String type, int Searchtype = 0)
        {
            Category category = (Category)categoryObject;
            return Task.Run<int>(() =>
            {
                if (category == null)
                    return 0;
                // Each call creates its own ExecEnter, so searches running at once do not share a
                // handle.
                ExecEnter execEnter = ExecEnter.Create();
                execEnter.QueryFuncHandle.ToolVersion = GlobalInfo.Version;
                // Type 1 queries the AppBaseUrl endpoint with the whole category, type and UID.
                // Any other value queries the store endpoint with a fixed page 1, page size 12 and
                // category.ID, and ignores type.
                if (SysCache.CurrentSelectedType == 1)
                {
                    execEnter.QueryFuncHandle.SearchGoodsCountUrlTemplate = GlobalInfo.AppBaseUrl + GlobalInfo.AppUrlInfo.SearchGoodsCount;
                    int errorCode = 0;
                    int goodCount = execEnter.QueryFuncHandle.SearchGoodsCount(SearchText.Text, category, type, GlobalInfo.CurrentUserInfo.UID, GlobalInfo.CurrentUserInfo.SessionID,Searchtype, out errorCode);
                    // The count is still returned after the session notification.
                    if (errorCode == 7)
                    {
                        Utils.OnSessionInvalidNotify();
                    }
                    return goodCount;
                }
                else
                {
                    execEnter.QueryFuncHandle.SearchGoodsListUrlTemplate = GlobalInfo.BaseWebSiteUrl + GlobalInfo.AppUrlInfo.SearchGoodStoreList;
                    int errorCode = 0;
                    int goodCount = execEnter.QueryFuncHandle.SearchGoodSotreCount(SearchText.Text, Searchtype, 1, GlobalInfo.CurrentUserInfo.SessionID, 12, category.ID, out errorCode);
                    // The store path signals the session case with -2 instead of 7.
                    if (errorCode == -2)
                    {
                        Utils.OnSessionInvalidNotify();
                    }
                    return(goodCount);
                }
            });
        }


        /// <summary>
        /// A null category gives a null result rather than an empty list, so callers must check for
        /// it.
        /// </summary>
        public Task<List<object>> SearchGoodsList(object categoryObject, String type, int countOfOnePage, int pageIndex, int Searchtype = 0)
        {
            Category category = (Category)categoryObject;
            return Task.Run<List<object>>(() =>
                {
                    List<Goods> goodsList = new List<Goods>();
                    if (category == null)
                        return null;
                    ExecEnter execEnter = ExecEnter.Create();
                    execEnter.QueryFuncHandle.ToolVersion = GlobalInfo.Version;
                    // The countOfOnePage and pageIndex arguments go straight into both queries.
                    if (SysCache.CurrentSelectedType == 1)
                    {
                        execEnter.QueryFuncHandle.SearchGoodsListUrlTemplate = GlobalInfo.AppBaseUrl + GlobalInfo.AppUrlInfo.SearchGoodsList;
                        int errorCode = 0;
                        goodsList = execEnter.QueryFuncHandle.SearchGoodsList(SearchText.Text, category, type, countOfOnePage, pageIndex, GlobalInfo.CurrentUserInfo.UID, GlobalInfo.CurrentUserInfo.SessionID,Searchtype, out errorCode);
                        if (errorCode == 7)
                        {
                            Utils.OnSessionInvalidNotify();
                        }
                    }
                    // This is a separate if and not an else. A CurrentSelectedType other than 1 or
                    // 2 runs neither query and returns an empty list.
                    if (SysCache.CurrentSelectedType == 2)
                    {
                        execEnter.QueryFuncHandle.SearchGoodsListUrlTemplate = GlobalInfo.BaseWebSiteUrl + GlobalInfo.AppUrlInfo.SearchGoodStoreList;
                        int errorCode = 0;
                        goodsList = execEnter.QueryFuncHandle.SearchGoodSotreList(SearchText.Text, Searchtype, pageIndex, GlobalInfo.CurrentUserInfo.SessionID, countOfOnePage, category.ID, out errorCode);
                        if (errorCode == -2)
                        {
                            Utils.OnSessionInvalidNotify();
                        }
                    }
                    // Each Goods is copied in order into a List<object> for the caller.
                    List<object> objectList = new List<object>();
                    for (int i = 0; i < goodsList.Count; i++)
                        objectList.Add(goodsList[i]);
                    return objectList;

                });
        }
        /// <summary>
        /// The handler receives the negated SearchConten and Open values from panel_Over_MouseDown.
        /// </summary>
        public delegate void ContontMouseDown(bool Conten = true, bool open = false);//搜索内容的click

        /// <summary>
        /// When the trimmed text is empty, the field goes back to grey and the default image.
        /// Otherwise the clicked image stays, so a box with text keeps its highlight.
        /// </summary>
        private void SearchText_Leave(object sender, EventArgs e)
        {
            panel1.BackgroundImage = Properties.Resources.搜索_大_默认;
            if (SearchText.Text.Trim().Length == 0)
            {
                SearchText.BackColor = System.Drawing.Color.FromArgb(85, 85, 85);
                SearchText.ForeColor = Color.Black;
            }
            else
            {
                panel1.BackgroundImage = Properties.Resources.搜索_大_点击后;
            }
        }
        /// <summary>
        /// Gaining focus always switches to the highlighted image and the yellow background.
        /// </summary>
        private void searchText_Enter(object sender, EventArgs e)
        {
            panel1.BackgroundImage = Properties.Resources.搜索_大_点击后;
            SearchText.BackColor = System.Drawing.ColorTranslator.FromHtml("#ffc50a");//控件获取焦点时更换背景色
            SearchText.ForeColor = Color.Black;
        }

        public event MouseEventHandler SearchMouseClickEvent;
        #region 搜索
        /// <summary>
        /// The event is raised only when there are subscribers.
        /// </summary>
        private void OnPanelSearch(object sender, MouseEventArgs e)
        {
            if (SearchMouseClickEvent != null)
                SearchMouseClickEvent(sender, e);
        }
        private void panelSearch_MouseClick(object sender, MouseEventArgs e)
        {
            // Taking focus here moves it away from SearchText, which fires SearchText_Leave before
            // the search event.
            panelSearch.Focus();
            // Any exception thrown by a subscriber is caught and dropped, so a failing search
            // never escapes the click handler.
            try
            {
                OnPanelSearch(sender, e);
            }
            catch
            { }
        }
        private void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter reaches subscribers with a null sender and null MouseEventArgs, so handlers
            // must not depend on either.
            if (e.KeyCode == Keys.Enter)
            {
                panelSearch_MouseClick(null, null);
            }
        }
        public bool Open
        {
            get { return open; }
            set { open = value; }
        }
        public bool SearchConten
        {
            get { return searchconten; }
            set { searchconten = value; }
        }
        #endregion
        //搜索类型的事件
        public event MouseEventHandler OpenTyep;
        private void panel_Over_MouseEnter(object sender, EventArgs e)
        {
            if (Open)
            {
            }
            else
            {
            }
        }

        private void panel_Over_MouseLeave(object sender, EventArgs e)
        {
            if (Open)
            {
            }
            else
            {
            }
        }


        //内容和类型被点击的事件
        public event ContontMouseDown Contentmouseleftbuttondown;

        /// <summary>
        /// With the defaults SearchConten true and Open false, the handler receives (false, true).
        /// </summary>
        private void panel_Over_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (Open)
                {
                }
                else
                {
                }
                if (SearchConten)
                {
                }
                else
                {
                }
            }
            if (Contentmouseleftbuttondown != null)
            {
                // This fires for any mouse button, not only the left one.
                Contentmouseleftbuttondown(!SearchConten, !Open);
            }
        }

        private void panel_Over_MouseUp(object sender, MouseEventArgs e)
        {
            if (Open)
            {
            }
            else
            {
            }

        }

        /// <summary>
        /// The magnifier has three images: hover here, pressed on MouseDown, and normal restored on
        /// MouseUp and MouseLeave.
        /// </summary>
        private void panelSearch_MouseEnter(object sender, EventArgs e)
        {
            panelSearch.BackgroundImage = Properties.Resources.fangdajing11;
        }

        private void panelSearch_MouseLeave(object sender, EventArgs e)
        {
            panelSearch.BackgroundImage = Properties.Resources.fangdajing;
        }

        private void panelSearch_MouseDown(object sender, MouseEventArgs e)
        {
            panelSearch.BackgroundImage = Properties.Resources.fangdajing2;
        }

        private void panelSearch_MouseUp(object sender, MouseEventArgs e)
        {
            panelSearch.BackgroundImage = Properties.Resources.fangdajing;
        }

        /// <summary>
        /// The cursor change is set on the whole control, not only on the panel under the mouse.
        /// </summary>
        private void panel_Over_MouseHover(object sender, EventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        #region 搜索类型
        //打开搜索下拉框
        private void panel2_MouseDown(object sender, MouseEventArgs e)
        {
            // Both the arrow panel and the type label are wired to this handler, so clicking
            // either opens the dropdown.
            panel2.BackgroundImage = Properties.Resources.ScrollUpImage;
            Open = true;
            // Location is in parent coordinates, so the parent turns it into the control's screen
            // origin.
            Point PanelLocation = this.Parent.PointToScreen(this.Location);
            // TopMost keeps the dropdown above the form that hosts this control.
            SelectWindow.TopMost = true;
            SelectWindow.Show();
            SelectWindow.Location = new Point(PanelLocation.X, PanelLocation.Y + 25);
            // The size is set after Show, so the window is first shown at its own size and then
            // shrunk to 40×40.
            SelectWindow.Width = 40;
            SelectWindow.Height = 40;
        }
        //类似箭头按钮的事件
        private void panel2_MouseEnter(object sender, EventArgs e)
        {
            // While the dropdown is open, hovering shows down1; otherwise it shows the up-hover
            // image.
            if (Open)
            {
                panel2.BackgroundImage = Properties.Resources.down1;
            }
            else
            {
                panel2.BackgroundImage = Properties.Resources.ScrollUpHoverImage;
            }
        }

        private void panel2_MouseLeave(object sender, EventArgs e)
        {
            // Leave and MouseUp both restore the resting image for the current Open state.
            if (Open)
            {
                panel2.BackgroundImage = Properties.Resources.ScrollDownImage;
            }
            else
            {
                panel2.BackgroundImage = Properties.Resources.ScrollUpImage;
            }
        }

        private void panel2_MouseUp(object sender, MouseEventArgs e)
        {
            if (Open)
            {
                panel2.BackgroundImage = Properties.Resources.ScrollDownImage;
            }
            else
            {
                panel2.BackgroundImage = Properties.Resources.ScrollUpImage;
            }
        }
        #endregion

        private void panel1_MouseEnter(object sender, EventArgs e)
        {
            
        }

        private void SearchPanel_Load(object sender, EventArgs e)
        {
            // LostFocus is hooked on Load, not in the designer code.
            this.LostFocus += new EventHandler(SearchPanel_LostFocus);
        }

        private void SearchPanel_LostFocus(object sender, EventArgs e)
        {
            
        }

        #region 组件设计器生成的代码
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here; SelectWindow is not
            // disposed by this method.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.la_Searchname = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.SearchText = new System.Windows.Forms.TextBox();
            this.panelSearch = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = global::Material.UI.Search.Properties.Resources.搜索_大_默认;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panel1.Controls.Add(this.la_Searchname);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.SearchText);
            this.panel1.Controls.Add(this.panelSearch);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(176, 27);
            this.panel1.TabIndex = 3;
            this.panel1.MouseEnter += new System.EventHandler(this.panel1_MouseEnter);
            // 
            // la_Searchname
            // 
            this.la_Searchname.AutoSize = true;
            this.la_Searchname.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.la_Searchname.Location = new System.Drawing.Point(5, 4);
            this.la_Searchname.Name = "la_Searchname";
            this.la_Searchname.Size = new System.Drawing.Size(32, 17);
            this.la_Searchname.TabIndex = 4;
            this.la_Searchname.Text = "  商品";
            this.la_Searchname.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel2_MouseDown);
            // 
            // panel2
            // 
            this.panel2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel2.BackgroundImage = global::Material.UI.Search.Properties.Resources.ScrollDownImage;
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.panel2.Location = new System.Drawing.Point(38, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(10, 27);
            this.panel2.TabIndex = 3;
            this.panel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel2_MouseDown);
            this.panel2.MouseEnter += new System.EventHandler(this.panel2_MouseEnter);
            this.panel2.MouseLeave += new System.EventHandler(this.panel2_MouseLeave);
            this.panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel2_MouseUp);
            // 
            // SearchText
            // 
            this.SearchText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(85)))), ((int)(((byte)(85)))), ((int)(((byte)(85)))));
            this.SearchText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.SearchText.ForeColor = System.Drawing.Color.Black;
            this.SearchText.Location = new System.Drawing.Point(51, 6);
            this.SearchText.Name = "SearchText";
            this.SearchText.Size = new System.Drawing.Size(97, 14);
            this.SearchText.TabIndex = 20;
            this.SearchText.Enter += new System.EventHandler(this.searchText_Enter);
            this.SearchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchText_KeyDown);
            this.SearchText.Leave += new System.EventHandler(this.SearchText_Leave);
            // 
            // panelSearch
            // 
            this.panelSearch.BackColor = System.Drawing.Color.Transparent;
            this.panelSearch.BackgroundImage = global::Material.UI.Search.Properties.Resources.fangdajing;
            this.panelSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panelSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panelSearch.Location = new System.Drawing.Point(153, 6);
            this.panelSearch.Margin = new System.Windows.Forms.Padding(0);
            this.panelSearch.Name = "panelSearch";
            this.panelSearch.Size = new System.Drawing.Size(16, 16);
            this.panelSearch.TabIndex = 2;
            this.panelSearch.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelSearch_MouseClick);
            this.panelSearch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelSearch_MouseDown);
            this.panelSearch.MouseEnter += new System.EventHandler(this.panelSearch_MouseEnter);
            this.panelSearch.MouseLeave += new System.EventHandler(this.panelSearch_MouseLeave);
            this.panelSearch.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelSearch_MouseUp);
            // 
            // SearchPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SearchPanel";
            this.Size = new System.Drawing.Size(176, 27);
            this.Load += new System.EventHandler(this.SearchPanel_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// SearchText, panelSearch and panel1 are public, so the host can read the query text and
        /// change these controls directly.
        /// </summary>
        public Panel panelSearch;

        public Panel panel1;
        private Panel panel2;
        public TextBox SearchText;
        private Label la_Searchname;
    }
}
