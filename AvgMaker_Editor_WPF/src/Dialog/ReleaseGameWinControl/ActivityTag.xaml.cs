/*
 * A dialog that lets the user pick up to four roles from a list fetched over HTTP and submits the
 * picked role ids back. On load, a background worker requests the list for GIndex, fills lbAll
 * with ActivityRoleItem tiles and preselects those marked is_check. When the server reports a
 * nonzero level, those preselected ids go into m_FixedItem and cannot be deselected.
 * listBox_SelectionChanged keeps lbAll's selection, tile highlighting and the chip panel
 * pnlSelected with its count label in step. Confirming posts the ids through a second worker,
 * records the names in SelectedRole and closes with DialogResult true on success, while all
 * control access from workers goes through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Interop;
using JalsaRia;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    /// <summary>
    /// ActivityTag.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityTag : Window
    {
        /// <summary>
        /// Both endpoint URLs are read once, when the type is first used; the load request appends
        /// a gindex query to the first, and the submit posts a form body to the second.
        /// </summary>
        private static string m_ApiLoadData = JalsaRia.WebClass.GetRoleListForLove();
        private static string m_ApiSubmitData = JalsaRia.WebClass.SubmitRoleSetting();

        #region Aero

        //引入拖动所需引用并声明
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        #endregion

        #region "参数"

        /// <summary>
        /// Output list: SubmitWorker_OnDoWork clears it and fills it with the names of the roles
        /// being submitted, so a caller can read it after the dialog returns.
        /// </summary>
        private List<string> m_SelectedRole;

        /// <summary>
        /// Sent as gindex both in the load query string and in the submit body.
        /// </summary>
        public int GIndex
        {
            get { return m_GIndex; }
            set { m_GIndex = value; }
        }

        public List<string> SelectedRole
        {
            get { return m_SelectedRole; }
            set { m_SelectedRole = value; }//如果用这种方式传参数，依赖与使用者以字符串方式传角色名
        }

        #endregion

        #region "属性"

        private int m_GIndex;
        /// <summary>
        /// Holds 0 or 1, set from data.level on load ("0" gives 0, any other value 1). When it is
        /// 1, roles in m_FixedItem stay selected and their chips get no close button.
        /// </summary>
        private int m_IsVerified;

        /// <summary>
        /// Count label format; with three chips in pnlSelected the label reads "已选 3/4".
        /// </summary>
        private string m_TipTemplate = "已选 {0}/4";
        /// <summary>
        /// Ids of roles preselected by the server while verified. List.Find on this list returns
        /// the id when present and 0 otherwise, which every predicate check below relies on.
        /// </summary>
        private List<int> m_FixedItem = new List<int>();
        private BackgroundWorker m_LoadDataWorker;
        private BackgroundWorker m_SubmitWorker;

        #endregion

        public ActivityTag()
        {
            InitializeComponent();
            m_SelectedRole = new List<string>();
        }

        #region "界面控件变化的"

        /// <summary>
        /// A left press releases mouse capture and sends message 0xA1 with wParam 2 to the
        /// ActivityMain window handle through user32. Nothing is sent when ActivityMain is null,
        /// and any exception is only written to the console.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    ReleaseCapture();
                    if (ActivityMain != null)
                        SendMessage(new WindowInteropHelper(ActivityMain).Handle, 0xA1, 2, 0);
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine("操作异常，详细信息：" + e1.Message + "\r\n堆栈信息：" + e1.StackTrace);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// An empty selection is refused with the ACTIVITY_LOVE_MISSCARD resource message;
        /// otherwise the submit starts on a background worker.
        /// </summary>
        private void lblYes_Click(object sender, RoutedEventArgs e)
        {
            if (lbAll.SelectedItems.Count == 0)
            {
                ActivityMsg("ACTIVITY_LOVE_MISSCARD");
                return;
            }

            SubmitData();
        }

        /// <summary>
        /// msg may be a resource key or literal text; the call blocks until the box is closed.
        /// </summary>
        private void ActivityMsg(string msg)
        {
            ActivityMessageBox nmb = new ActivityMessageBox()
            {
                Message = msg,
                Owner = this
            };
            nmb.ShowDialog();
        }

        private void lblNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Also runs again for the selection changes this handler makes itself, so each branch
        /// below must tolerate being re-entered.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cap of four: selecting a fifth role drops the last entry of SelectedItems and shows
            // the toast. That removal re-enters this handler, where RemoveFromSelected finds no
            // chip for it and changes nothing.
            if (e.AddedItems.Count > 0 && lbAll.SelectedItems.Count > 4)
            {
                lbAll.SelectedItems.RemoveAt(lbAll.SelectedItems.Count - 1);
                atTips.ShowToast();
            }
            else if (e.AddedItems.Count > 0)
            {
                // predicate is the added role's id if it is in m_FixedItem, otherwise 0.
                var predicate =
                    m_FixedItem.Find(i => i == ((ActivityRoleItem)e.AddedItems[0]).RoleId);
                // The added tile is highlighted and chipped while loading (m_Initing), when
                // unverified, or when the role is not fixed. A fixed role put back by the removal
                // branch below already has its chip and is skipped.
                if (m_Initing || m_IsVerified == 0 || (m_IsVerified == 1 && predicate == 0))
                {
                    var added = (ActivityRoleItem)lbAll.SelectedItems[lbAll.SelectedItems.Count - 1];
                    added.HightLight = true;
                    AddToSelected(added);
                    ShowSelected();
                }
            }

            if (e.RemovedItems.Count > 0)
            {
                var predicate =
                    m_FixedItem.Find(i => i == ((ActivityRoleItem)e.RemovedItems[0]).RoleId);

                var removed = (ActivityRoleItem)e.RemovedItems[0];


                // Deselecting is honoured unless the dialog is verified and the role is fixed. In
                // that case the tile is added back to SelectedItems, which re-enters the add
                // branch above.
                if (m_IsVerified == 0 || (m_IsVerified == 1 && predicate == 0))
                {
                    removed.HightLight = false;
                    RemoveFromSelected(removed);
                    if (lbAll.SelectedItems.Count == 0)
                    {
                        HideSelected();
                    }
                }
                else
                {
                    lbAll.SelectedItems.Add(removed);
                }
            }
        }

        /// <summary>
        /// Both layouts total 339: 119 + 220 with the chip row shown, 0 + 339 with it hidden, so
        /// the window height does not change.
        /// </summary>
        private void ShowSelected()
        {
            this.gridMain.RowDefinitions[0].Height = new System.Windows.GridLength(119);
            this.gridMain.RowDefinitions[1].Height = new System.Windows.GridLength(220);
        }
        private void HideSelected()
        {
            this.gridMain.RowDefinitions[0].Height = new System.Windows.GridLength(0);
            this.gridMain.RowDefinitions[1].Height = new System.Windows.GridLength(339);
        }

        /// <summary>
        /// A chip is added only if none with the same RoleId exists. It is a new ActivityRoleItem
        /// copying id, name, image and DataContext, wrapped in a 100 by 84 Grid, after which the
        /// count label is refreshed.
        /// </summary>
        private void AddToSelected(ActivityRoleItem item)
        {
            if (IndexOfSelected(item) == -1)
            {
                Grid grid = new Grid();
                grid.Height = 100;
                grid.Width = 84;

                var roleItem = new ActivityRoleItem();
                roleItem.RoleId = item.RoleId;
                roleItem.RoleName = item.RoleName;
                roleItem.RoleImg = item.RoleImg;

                var predicate =
                    m_FixedItem.Find(i => i == item.RoleId);
                // While verified, chips of fixed roles get no close button; every other chip can
                // be closed.
                roleItem.EnableClose = m_IsVerified == 1 && predicate > 0 ? false : true;

                roleItem.DataContext = item.DataContext;
                // Closing a chip goes through RoleItem_ItemClose, which deselects the list tile
                // instead of removing the chip directly.
                roleItem.ItemClose += RoleItem_ItemClose;
                grid.Children.Add(roleItem);
                pnlSelected.Children.Add(grid);
                lbTip.Content = string.Format(m_TipTemplate, pnlSelected.Children.Count);
            }
        }

        /// <summary>
        /// Removes the chip with item's RoleId, if there is one, and refreshes the count label.
        /// </summary>
        private void RemoveFromSelected(ActivityRoleItem item)
        {
            int i = IndexOfSelected(item);
            if (i > -1)
            {
                pnlSelected.Children.RemoveAt(i);
                lbTip.Content = string.Format(m_TipTemplate, pnlSelected.Children.Count);
            }
        }

        /// <summary>
        /// Linear search by RoleId that expects each pnlSelected child to be the Grid built in
        /// AddToSelected, with the role tile as its first child. Returns -1 when no chip matches.
        /// </summary>
        private int IndexOfSelected(ActivityRoleItem item)
        {
            int res = -1;
            for (int i = 0; i < pnlSelected.Children.Count; i++)
            {
                Grid g = (Grid)pnlSelected.Children[i];
                ActivityRoleItem roleItem = (ActivityRoleItem)g.Children[0];
                if (roleItem.RoleId == item.RoleId)
                {
                    return i;
                }
            }
            return res;
        }

        /// <summary>
        /// Deselects the lbAll tiles whose RoleName matches the closed chip. The resulting
        /// SelectionChanged removes the chip and clears the highlight through the usual removal
        /// path.
        /// </summary>
        private void RoleItem_ItemClose(object sender, RoutedEventArgs e)
        {
            ActivityRoleItem item = (ActivityRoleItem)sender;
            for (int i = 0; i < lbAll.SelectedItems.Count; i++)
            {
                if (((ActivityRoleItem)(this.lbAll.SelectedItems[i])).RoleName == item.RoleName)
                {
                    lbAll.SelectedItems.RemoveAt(i);
                }
            }
        }

        #endregion

        /// <summary>
        /// The load worker overwrites this from the server reply, so a value set before loading
        /// does not last.
        /// </summary>
        public int IsVerified
        {
            get { return m_IsVerified; }
            set { m_IsVerified = value; }
        }

        #region "接口"
        /// <summary>
        /// GET helper that passes an empty body.
        /// </summary>
        private string HttpRPC(string url)
        {
            byte[] postData = new byte[0];
            return HttpRPC(url, "GET", postData);
        }

        /// <summary>
        /// Any method other than "POST" issues a GET through DownloadData, while "POST" sends
        /// postData as a form-urlencoded body. Both decode the reply as UTF-8, and network
        /// exceptions are not caught here.
        /// </summary>
        private string HttpRPC(string url, string method, byte[] postData)
        {
            WebClient wc = new WebClient();

            if (method == "POST")
            {
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                byte[] resutBytes = wc.UploadData(url, method, postData);
                return System.Text.Encoding.UTF8.GetString(resutBytes);
            }
            else
            {
                byte[] resultBytes = wc.DownloadData(url);
                return System.Text.Encoding.GetEncoding("UTF-8").GetString(resultBytes);
            }
        }
        #endregion

        #region "数据处理"

        /// <summary>
        /// An earlier worker is asked to cancel and has its handlers detached before a new one
        /// starts, so its completion handler no longer runs.
        /// </summary>
        private void LoadInitData()
        {
            if (m_LoadDataWorker != null)
            {
                m_LoadDataWorker.CancelAsync();
                m_LoadDataWorker.DoWork -= LoadDataWorker_OnDoWork;
                m_LoadDataWorker.RunWorkerCompleted -= LoadDataWorker_OnCompleted;
            }
            m_LoadDataWorker = new BackgroundWorker();
            m_LoadDataWorker.WorkerSupportsCancellation = true;
            m_LoadDataWorker.DoWork += LoadDataWorker_OnDoWork;
            m_LoadDataWorker.RunWorkerCompleted += LoadDataWorker_OnCompleted;
            m_LoadDataWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread. The request sits outside the try, so a network failure ends the
        /// worker with e.Error, which LoadDataWorker_OnCompleted does not read.
        /// </summary>
        private void LoadDataWorker_OnDoWork(object sender, DoWorkEventArgs e)
        {
            List<EnumRoleItem> roleItems;
            //注意GIndex必须先被设定
            string retString = HttpRPC(m_ApiLoadData + "?gindex=" + m_GIndex);
            try
            {
                Hashtable retApi = ActivityRole.jsonToHash(retString);
                // Success requires retCode to parse to 1. Then data.charact becomes the role list
                // and data.level sets m_IsVerified, while any other reply shows the raw text in a
                // MessageBox.
                if (retApi.ContainsKey("retCode") && int.Parse(retApi["retCode"].ToString()) == 1)
                {
                    roleItems = ((JObject)retApi["data"])["charact"].ToObject<List<EnumRoleItem>>();
                    m_IsVerified = ((JObject)retApi["data"])["level"].ToString() == "0" ? 0 : 1;
                    // Adding tiles and changing the selection must happen on the UI thread.
                    this.Dispatcher.Invoke(
                        () =>
                        {
                            for (int i = 0; i < roleItems.Count; i++)
                            {
                                // Fixed ids are recorded before the tile is selected, so the
                                // selection handler already knows the role is fixed.
                                if (IsVerified == 1 && roleItems[i].is_check == 1)
                                {
                                    m_FixedItem.Add(roleItems[i].character_id);
                                }

                                ActivityRoleItem option = new ActivityRoleItem();
                                option.RoleImg = roleItems[i].character_img_url;
                                option.RoleName = roleItems[i].character_nick;
                                option.RoleId = roleItems[i].character_id;
                                lbAll.Items.Add(option);
                                // m_Initing makes listBox_SelectionChanged highlight and chip this
                                // preselected role even when it is fixed.
                                m_Initing = true;
                                if (roleItems[i].is_check == 1)
                                {
                                    lbAll.SelectedItems.Add(option);
                                }
                                m_Initing = false;
                            }
                        });
                }
                else
                {
                    MessageBox.Show("服务器错误，详情：" + retString);
                }
            }
            catch (Exception ex)
            {
                // Parse and cast failures are only written to the console.
                Console.WriteLine(ex.Message);
            }
        }

        private void LoadDataWorker_OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Same restart pattern as LoadInitData, applied to the submit worker.
        /// </summary>
        private void SubmitData()
        {
            if (m_SubmitWorker != null)
            {
                m_SubmitWorker.CancelAsync();
                m_SubmitWorker.DoWork -= SubmitWorker_OnDoWork;
                m_SubmitWorker.RunWorkerCompleted -= SubmitWorker_OnCompleted;
            }
            m_SubmitWorker = new BackgroundWorker();
            m_SubmitWorker.WorkerSupportsCancellation = true;
            m_SubmitWorker.DoWork += SubmitWorker_OnDoWork;
            m_SubmitWorker.RunWorkerCompleted += SubmitWorker_OnCompleted;
            m_SubmitWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread. The selection is read on the UI thread and lbAll is disabled so
        /// it cannot change during the request.
        /// </summary>
        private void SubmitWorker_OnDoWork(object sender, DoWorkEventArgs e)
        {
            List<string> selected = new List<string>();

            this.Dispatcher.Invoke(
                () =>
                {
                    this.lbAll.IsEnabled = false;

                    m_SelectedRole.Clear();
                    foreach (ActivityRoleItem item in lbAll.SelectedItems)
                    {
                        selected.Add(item.RoleId.ToString());
                        m_SelectedRole.Add(item.RoleName);
                    }
                });


            var str = string.Join(",", selected.ToArray());

            // For selected ids 3 and 7 with GIndex 5, the body is "cid=3,7&gindex=5".
            var postData = "cid=" + str + "&gindex=" + m_GIndex;


            var retString = HttpRPC(m_ApiSubmitData, "POST", System.Text.Encoding.UTF8.GetBytes(postData));
            try
            {
                Hashtable retApi = ActivityRole.jsonToHash(retString);
                this.Dispatcher.Invoke(
                    () =>
                    {
                        // retCode 1 shows the ACTIVITY_LOVE_MARKSUCC message, then DialogResult
                        // true closes the dialog. Any other reply shows the raw text and
                        // re-enables the list.
                        if (retApi.ContainsKey("retCode") && int.Parse(retApi["retCode"].ToString()) == 1)
                        {
                            ActivityMsg("ACTIVITY_LOVE_MARKSUCC");
                            this.DialogResult = true;
                        }
                        else
                        {
                            ActivityMsg("服务器数据错误:" + retString);
                            this.lbAll.IsEnabled = true;
                        }
                    });

            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(
                    () =>
                    {
                        ActivityMsg("解析错误:" + ex.Message);
                        this.lbAll.IsEnabled = true;
                    });
            }
        }

        /// <summary>
        /// Always re-enables lbAll. e.Error is set when HttpRPC threw outside the worker's try
        /// block, and it is reported as a network error.
        /// </summary>
        private void SubmitWorker_OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(
                () =>
                {
                    this.lbAll.IsEnabled = true;
                    if (e.Error != null)
                    {
                        ActivityMsg("网络错误:" + e.Error.Message);
                    }
                });
        }
        #endregion

        /// <summary>
        /// True only around the preselect step of the load loop.
        /// </summary>
        private bool m_Initing;
        /// <summary>
        /// Starts with the chip row hidden, then loads the role list.
        /// </summary>
        private void ActivityMain_Loaded(object sender, RoutedEventArgs e)
        {
            HideSelected();
            LoadInitData();
        }
    }
}
