/*
 * Lets the user map each old bubble level onto a free level slot from 3 to 22 before a bubble
 * compatibility conversion. The constructor works out the free slots from the given occupied list,
 * and FillList gives each old level the next free slot, adding it to the caller's own occupied
 * list. BaseWindow_Loaded then binds one ShowView row per old level to the list box. Combo box
 * changes, ignored while the Init flag is set during binding, switch a row between its label and
 * its thumbnail button, and enable OK only when every row has a slot. OK confirms duplicate slots
 * and the copying of default images, then hands the rows to ProjectClass.BubbleCompatibility.
 */
using MELSAREL.AvgMaker.CommonUI.Root;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace AvgMaker_Editor_WPF.Dialog.Bubble
{
    /// <summary>
    /// BubbleConvert.xaml 的交互逻辑
    /// </summary>
    public partial class BubbleConvert : BaseWindow
    {
        /// <summary>
        /// True while BindData sets ItemsSource and the selection, so ComboBox_SelectionChanged
        /// ignores the events that binding raises; it starts true, so changes before the window
        /// loads are ignored too.
        /// </summary>
        bool Init = true;
        public BubbleConvert(List<int> bubbleList, List<int> notNullList)
        {
            InitializeComponent();
            this.appBubbleList = bubbleList;
            // loadNotNullList keeps the occupied levels as they were on entry, because
            // appNotNullList is the caller's own list and FillList adds to it; the label and
            // button visibility rules compare against this snapshot.
            this.loadNotNullList = (List<int>)(BrineLin.CommonClass.DeepCopy(notNullList));//存储一份原始数据的
            this.appNotNullList = notNullList;///非空list_定义
            // Levels run from 3 to 22 inclusive, matching the 20 captions built by GetAllLevel;
            // every level not already occupied becomes a free slot, in ascending order.
            for (int i = 3; i < 23; i++)
            {
                if (!notNullList.Contains(i))
                {
                    appNullList.Add(i);
                }
            }
            FillList();

        }

        private List<int> appBubbleList = new List<int>();//旧数据
        private List<int> appNotNullList = new List<int>();
        private List<int> appNullList = new List<int>();///空的，在之上加的
        private List<int> loadNotNullList = new List<int>();///加载进来的非null列表
        private ObservableCollection<ShowView> showView = new ObservableCollection<ShowView>();
        /// <summary>
        /// Cleared by FillList when a row got no slot and recomputed on every combo change;
        /// BindData and ComboBox_SelectionChanged use it to set btnOk.IsEnabled.
        /// </summary>
        private bool IsoK = true;//判断所有索引是否都有选项
        /// <summary>
        /// Gives each old level, in list order, the lowest remaining free slot and stores it as a
        /// combo index (slot minus 3). Example: occupied {3,4} and old levels {7,9} give slots 5
        /// and 6, so the rows get indexes 2 and 3 and the occupied list becomes {3,4,5,6}. When
        /// free slots run out, newNotNull stays 0, the row gets index -3 (no combo selection) and
        /// IsoK turns false, so OK starts disabled.
        /// </summary>
        private void FillList()
        {
            if (appBubbleList != null && appBubbleList.Count > 0)
            {
                List<string> allLevel = GetAllLevel();
                int i = 0;
                foreach (int ile in appBubbleList)
                {
                    int newNotNull = 0;
                    if (appNullList.Count > 0)
                    {
                        newNotNull = appNullList[0];
                        appNullList.Remove(newNotNull);
                    }
                    if (newNotNull > 0)
                    {
                        appNotNullList.Add(newNotNull);
                    }
                    // Every row receives the same caption list, and i counts the rows from 0 in
                    // list order.
                    showView.Add(new ShowView(i++, ile, allLevel, newNotNull - 3));
                    if (newNotNull - 3 < 0)
                    {
                        IsoK = false;
                    }
                }

            }
        }

        /// <summary>
        /// 获取所有索引，用来初始化下拉框的
        /// </summary>
        /// <returns></returns>
        private List<string> GetAllLevel()
        {
            // Entry k holds the caption resource followed by level k+3, so combo index 0 stands
            // for level 3 and index 19 for level 22; the rest of the dialog uses this offset of 3.
            List<string> lev = new List<string>();
            for (int i = 3; i < 23; i++)
            {
                lev.Add(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("BUBBLE_TUCENG") + i);
            }
            return lev;
        }

        /// <summary>
        /// 设置combobox绑定
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("BUBBLE_YIJIANZHUANHUAN");
            this.BindData();
        }
        private void BindData()
        {
            // Rows whose chosen level was already occupied on entry show the thumbnail button,
            // rows with no slot show neither, and the rest show the label; Init stays true for the
            // whole pass so the selection handler skips its logic.
            this.Init = true;
            foreach (ShowView sv in showView)
            {
                if (loadNotNullList.Contains(sv.SelectIndexs + 3))
                {
                    sv.VisiButton = true;
                    sv.VisiLabel = false;
                }
                else if (sv.SelectIndexs < 0)
                {
                    sv.VisiButton = false;
                    sv.VisiLabel = false;
                }
                else
                {
                    sv.VisiButton = false;
                    sv.VisiLabel = true;
                }
            }
            //绑定
            this.lbBubbleNumberNew.ItemsSource = showView;
            // Selecting row 0 gives the list box a non-null SelectedItem, which
            // ComboBox_SelectionChanged uses to find the row to update.
            this.lbBubbleNumberNew.SelectedIndex = 0;
            if (!IsoK)
            {
                btnOk.IsEnabled = false;
            }
            this.Init = false;
        }
        /// <summary>
        /// 备份
        /// </summary>
        private void btnBak_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The backup folder is Backup\DATA_bkp under the project path, and the project's
                // data folder is copied into it; any exception ends the handler without showing a
                // message.
                string bakDir = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + @"\Backup\" + "DATA_bkp\\";
                if(!Directory.Exists(bakDir))
                {
                    RENVALOR.FileClass.BuildDir(bakDir);
                }
                RENVALOR.FileClass.CopyDir(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + @"\" + "data",bakDir);//备份数据
                MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_TISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("BUBBLE_BEIFENTISHI") + "\n" + MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("BUBBLE_BEIFENTISHI2"), 1, 3, false, "", "", "");
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// 验证的方法
        /// </summary>
        /// <returns></returns>
        private bool CheckValue()
        {
            // Returns true when two or more rows share the same combo index. Example: indexes
            // {2,3,2} give 3 items but only 2 distinct values, so the result is true. A null or
            // empty collection returns false, and rows without a slot (-3) count as duplicates of
            // each other.
            if (showView != null && showView.Count > 0)
            {
                List<int> listIndex = showView.ToList().Select(t => t.SelectIndexs).ToList();
                if (listIndex.Count != listIndex.Distinct().Count())/// 不相等
                {
                    return true;
                }
            }
            return false;
        }
        private bool CheckSelectindex()
        {
            // True only when every row has a non-negative combo index; a null or empty collection
            // also gives true.
            if (showView != null)
            {
                foreach (ShowView sv in showView)
                {
                    if (sv.SelectIndexs < 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 获取default默认图片
        /// </summary>
        /// <param name="dir"></param>
        private void GetDefaultBitmap(string dir)
        {
            // Makes sure the project's Graphics\UI folder exists, then copies each file from
            // RTP\UI under the application base directory into it. RTP\UI is created first because
            // Directory.GetFiles throws on a missing folder.
            string atDir = dir + @"\Graphics\UI";//要输出的目录
            if (!Directory.Exists(atDir))
            {
                RENVALOR.FileClass.BuildDir(atDir);
            }
            string[] dirArr = Directory.GetFiles(atDir);
            atDir = AppDomain.CurrentDomain.BaseDirectory + @"\RTP\UI";
            if (!Directory.Exists(atDir))
            {
                RENVALOR.FileClass.BuildDir(atDir);//如果不存在则创建
            }
            string[] defDir = Directory.GetFiles(atDir);
            foreach (string def in defDir)
            {
                BrineLin.ImageClass.CopyImage(def, dir + @"\Graphics\UI" + @"\", true);
            }
        }


        /// <summary>
        /// 确认重复wenti
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Duplicate slot choices go ahead only after the user confirms; any answer other than
            // true returns and leaves the dialog open.
            if (CheckValue())
            {
                bool? isOk = MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_TISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("BUBBLE_QIPAOBIANHAOXIANGTONGQUEREN"), 1, 4, false, "", "", "");
                if (isOk == true)
                {
                }
                else
                {
                    return;
                }
            }
            // A second prompt decides only whether default UI images are copied into the project;
            // the conversion below runs either way.
            bool? isOk2 = MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
             MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_TISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("BUBBLE_WILEGENGHAODESHIYNGXINQIP") + "\n" + MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("BUBBLE_WILEGENGHAODESHIYNGXINQIP2"), 1, 4, false, "", "", "");
            if (isOk2.Value)
            {
                GetDefaultBitmap(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath);
            }


            AvgMaker_Editor_WPF.Root.ProjectClass.BubbleCompatibility(showView.ToList());///兼容气泡

            AvgMaker_Editor_WPF.Root.ProjectClass.SetUnSaveText();
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Init)
                return;

            System.Windows.Controls.ComboBox comboBox = (System.Windows.Controls.ComboBox)sender;
            if (comboBox != null)
            {
                System.Windows.Controls.Button btnCheck = FindChild<System.Windows.Controls.Button>(gridMain, "btnCheck");
                int ind = Convert.ToInt32(((comboBox.Tag == null) ? "" : comboBox.Tag.ToString()));
                // The row to update is taken from the list box's selected item, not from the combo
                // box itself; ComboBox_GotFocus selects the combo's row first so that the two
                // match.
                ShowView nShowView = (ShowView)lbBubbleNumberNew.SelectedItem;
                // Choosing a level that was occupied on entry shows the thumbnail button for that
                // level, and a free level shows the label instead.
                if (loadNotNullList.Contains(comboBox.SelectedIndex + 3)) // 原先加载进来就存在
                {
                    if (nShowView != null)
                    {
                        nShowView.VisiLabel = false;
                        nShowView.VisiButton = true;
                    }
                }
                else
                {
                    if (nShowView != null)
                    {
                        nShowView.VisiLabel = true;
                        nShowView.VisiButton = false;
                    }
                }
            }
            // Recomputed across all rows, so OK is enabled only when no row is left without a
            // slot.
            IsoK = CheckSelectindex();
            if (this.IsoK)
            {
                btnOk.IsEnabled = true;
            }
            else
            {
                btnOk.IsEnabled = false;
            }
        }

        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btnCheck = (System.Windows.Controls.Button)sender;//缩略图
            if (btnCheck != null)
            {
                // Adds 3 to the Tag value, the same offset GetAllLevel uses between combo index
                // and level number, then opens the detail window modally.
                CheckDetail cd = new CheckDetail(Convert.ToInt32(((btnCheck.Tag == null) ? "" : btnCheck.Tag.ToString())) + 3);
                cd.ShowDialog();
            }
        }

        private void lbBubbleNumberNew_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void lbBubbleNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>找到dependecy下的某个控件dependency.
        /// find child </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        public static T FindChild<T>(DependencyObject parent, string childName)
            where T : DependencyObject
        {
            // Confirm parent is valid. //确信父窗体是有效的
            if (parent == null) return null;

            // Depth-first search of the visual tree. It returns the first descendant of type T
            // whose Name equals childName, or the first T found when childName is null or empty,
            // and null when nothing matches. The search does not go below a child of type T whose
            // name does not match.
            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                if (childType == null)
                {
                    // recursively drill down the tree 递归遍历树
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;///如果找到了这个子窗体，停止递归
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search 
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }
            return foundChild;
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// When a combo box gets focus, selects the list box row given by the combo's Tag, so that
        /// a later selection change updates that row.
        /// </summary>
        private void ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ComboBox comboBox = (System.Windows.Controls.ComboBox)sender;
            if (comboBox != null)
            {
                int ind = Convert.ToInt32(((comboBox.Tag == null) ? "" : comboBox.Tag.ToString()));
                lbBubbleNumberNew.SelectedIndex = ind;
            }
        }

        private void btnLink_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Passes this window's native handle to JalsaRia.WebClass; any failure is only
                // written to the run log.
                JalsaRia.WebClass.JumpTo6RWeb(315, new System.Windows.Interop.WindowInteropHelper(this).Handle, "");
            }
            catch (Exception ex)
            {
                BrineLin.LogClass.RuningLog("FeedBackWin-TextBlock_MouseLeftButtonUp操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }
        }
    }
    /// <summary>
    /// 绑定各种vie的类
    /// </summary>
    public class ShowView : INotifyPropertyChanged
    {

        /// <summary>
        /// One bindable row holding the old level, the shared caption list, the chosen combo index
        /// and two visibility flags; each property setter raises PropertyChanged with its own name
        /// so bound controls refresh.
        /// </summary>
        private int index;
        private int oldLevel;
        private List<string> nullLevel;
        private int selectIndexs;
        private bool visiLabel;
        private bool visiButton;
        private int newLevel;
        public ShowView()
        {
        }
        /// <summary>
        /// The constructor sets fields directly, so no change notification fires; both visibility
        /// flags start false until BindData sets them.
        /// </summary>
        public ShowView(int ind, int olevel, List<string> nuLevel, int sIndex)
        {
            index = ind;
            oldLevel = olevel;
            nullLevel = nuLevel;
            // sIndex is a combo index (level minus 3) and is negative when FillList found no free
            // slot.
            selectIndexs = sIndex;
            visiLabel = false;
            visiButton = false;
        }
        public int OldLevel
        {
            get { return oldLevel; }
            set
            {
                oldLevel = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("OldLevel"));
                }
            }
        }
        public List<string> NullLevel
        {
            get
            {
                return nullLevel;
            }
            set
            {
                nullLevel = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("NullLevel"));
                }
            }
        }
        public int SelectIndexs
        {
            get
            {
                return selectIndexs;
            }
            set
            {
                selectIndexs = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectIndexs"));
                }
            }
        }
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Index"));
                }
            }
        }
        public bool VisiLabel
        {
            get => visiLabel;
            set
            {
                visiLabel = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("VisiLabel"));
                }
            }
        }
        public bool VisiButton
        {
            get => visiButton;
            set
            {
                visiButton = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("VisiButton"));
                }
            }
        }
        public int NewLevel
        {
            get => newLevel;
            set
            {
                newLevel = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("NewLevel"));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
