/*
 * Shows the release check results in a grid and lets the user jump from a row to the thing it
 * flags. Init copies the check list from rgd and fills the grid with red entries first, then the
 * others. A double-click either opens the row's project file or selects the matching map node and
 * list item in the release window. Hovering sets a tooltip from the selected row. rgd must be
 * assigned before Init.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using ReleaseGameWin;
using AvgMaker_Editor_WPF.Root;
using RENVALOR;
using JalsaRia;
using System.Windows.Input;
using static AvgMaker_Editor_WPF.Root.PublishGameClass;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    /// <summary>
    /// GameCheckPage.xaml 的交互逻辑
    /// </summary>
    public partial class GameCheckPage : UserControl
    {
        List<DataItem> _filelist;//过滤列表
        List<FileData> _flist;//文件列表
        /// <summary>
        /// Init reads checkList from it, and the double-click handler needs releaseGameWin on it.
        /// </summary>
        internal NewPublishGame.CheckPageData rgd;//发布窗口给出的检查结果

        #region 构造函数
        public GameCheckPage()
        {
            InitializeComponent();
        }
        #endregion

        #region 公有方法

        //初始化
        internal void Init()
        {
            // A null checkList is allowed and gives an empty grid.
            _filelist = rgd.checkList;
            PackWarrayFileList_Load();//加载打包文件列表
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 加载用到的文件列表
        /// </summary>
        private void PackWarrayFileList_Load()
        {
            try
            {
                // The list is rebuilt on each load, so repeated Init calls don't add duplicate
                // rows.
                _flist = new List<FileData>();
                if (_filelist != null)
                {
                    // Two passes put red entries first and keep the original order within each
                    // group, e.g. [A, red B, C] shows as B, A, C.
                    foreach (DataItem item in _filelist)
                    {
                        if (item.isRed)
                        {
                            FileData f_FileData = new FileData(item.isRed, item.file, item.msg, item.mapId, item.itemIndex);
                            _flist.Add(f_FileData);
                        }
                    }
                    foreach (DataItem item in _filelist)
                    {
                        if (!item.isRed)
                        {
                            FileData f_FileData = new FileData(item.isRed, item.file, item.msg, item.mapId, item.itemIndex);
                            _flist.Add(f_FileData);
                        }
                    }
                }
                // Any exception during the load is caught and ignored, so the grid keeps its
                // earlier ItemsSource.
                dgCheck.ItemsSource = _flist;
            }
            catch
            {
            }
        }
        #endregion

        private void dgCheck_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dgCheck.SelectedItem == null)
            {
                return;
            }
            FileData fileData = (FileData)dgCheck.SelectedItem;
            if ((fileData == null) || (fileData.mapId == null) || fileData.mapId == "")
            {
                return;
            }

            int openmap;
            // The localized prefix is removed from mapId before parsing. If parsing fails, openmap
            // is 0 and the next check returns.
            Int32.TryParse(fileData.mapId.ToString().Replace(LangClass.GetResourceByKey("RELEASE_JUQINGSHU"), ""), out openmap);//id
            int itemSelect = fileData.itemIndex;
            //0或-2 不显示任何
            if (openmap == 0 || openmap == -2 || itemSelect == -2)
            {
                return;
            }

            //-1和-1显示原文件
            if (openmap == -1 && itemSelect == -1)
            {
                // A -1/-1 pair marks a file entry. The file path is joined to the project path and
                // opened.
                string path = FileClass.GetFilePath(fileData.file.ToString());
                WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + "\\" + path, IntPtr.Zero);
                return;
            }
            #region 打开对应信息

            //查找节点
            MapNode mnode = EventNewClass.GetAllMapNode();
            if (null == mnode)
            {
                return;
            }
            // Looks up the node with id openmap in the whole map tree. SetSelectMap then receives
            // the root and that id.
            MapNode toselectnode = TreeClass.FindNode(mnode, openmap);
            if (null == toselectnode || null == rgd || null == rgd.releaseGameWin)
            {
                return;
            }
            rgd.releaseGameWin.SetSelectMap(mnode, openmap);
            // IsHard decides which of the window's two lists receives itemSelect.
            if (toselectnode.IsHard)
            {
                rgd.releaseGameWin.SetListSelectHard(itemSelect);
            }
            else
            {
                rgd.releaseGameWin.SetListSelectEasy(itemSelect);
            }
            #endregion
        }

        private void dgCheck_MouseEnter(object sender, MouseEventArgs e)
        {
            if (dgCheck.SelectedItem == null)
            {
                return;
            }
            FileData fileData = (FileData)dgCheck.SelectedItem;
            if (fileData != null && fileData.isRed)
            {
                // The tooltip follows the selected row, not the row under the mouse.
                dgCheck.ToolTip = LangClass.GetResourceByKey("RELEASE_HONGSEWEICUOWU");
            }
            else
            {
                dgCheck.ToolTip = LangClass.GetResourceByKey("RELEASE_HUANGSEWEIJINGGAO");
            }
        }
    }
}
