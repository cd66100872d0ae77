/*
 * Shows a small dialog that either creates a subfolder under selectPath (isAdd true) or renames
 * the file or folder at selectPath (isAdd false). The constructor sets the title and, in rename
 * mode, splits the current name into a base name and an extension so that only the base name can
 * be edited. The OK button, or Enter in the name box, checks the input and then creates the
 * directory or renames through FileClass.Rename. On success it sets isOk and closes, so callers
 * read isOk after the window has closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    ///AddFolder.xaml 的交互逻辑
    /// </summary>
    public partial class AddFolder : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// Set to true only after the folder was created or the rename succeeded, and just before
        /// Close. Cancel leaves it false.
        /// </summary>
        public bool isOk = false;
        public string selectPath = "";
        public bool isAdd = false;
        /// <summary>
        /// Last path segment without its extension. In add mode it stays empty.
        /// </summary>
        public string nameOri = "";
        /// <summary>
        /// Extension without the leading dot. It stays empty for folders and for names with no dot,
        /// and the rename then adds no extension.
        /// </summary>
        public string fileType = "";
        public AddFolder(string selectPath, bool isAdd)
        {
            InitializeComponent();
            this.isAdd = isAdd;
            this.selectPath = selectPath;
            if (isAdd)
            {
                this.Title = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_XINJIANWENJIANJIA");
                this.tbName.Text = "";
            }
            else
            {
                // The path is split on backslashes and the last piece is the name, e.g.
                // "D:\proj\img\bg.day.png" gives "bg.day.png".
                string[] split = selectPath.Split('\\');
                nameOri = split[split.Length - 1];
                // Only existing files lose their extension, so a folder whose name has a dot is
                // edited in full.
                if (System.IO.File.Exists(selectPath) && nameOri.Contains("."))
                {
                    // Every dot-separated part except the last is joined back with a leading "."
                    // and the first dot is then removed, e.g. "bg.day.png" gives ".bg.day", then
                    // "bg.day", with fileType "png".
                    split = nameOri.Split('.');
                    nameOri = "";
                    for (int i = 0; i < split.Length - 1; i++)
                    {
                        nameOri += "." + split[i];
                    }
                    nameOri = nameOri.Remove(0, 1);
                    fileType = split[split.Length - 1];
                }
                this.Title = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_CHONGMINGMING");
                this.tbName.Text = nameOri;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // An empty name shows a message and returns, so the dialog stays open for another try.
            if (tbName.Text == "")
            {
                MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_KONGO"), 1, 3, false, "", "", "");
                return;
            }
            if (isAdd)
            {
                // The new folder goes directly under selectPath. If it already exists, a message
                // is shown and nothing is created.
                string folder = selectPath + "\\" + tbName.Text;
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                else
                {
                    MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHONGXINMINGMING"), 1, 3, false, "", "", "");
                    return;
                }
                isOk = true;
                Close();
            }
            else
            {
                // The parent directory is rebuilt from all segments but the last, each followed by
                // a backslash, e.g. "D:\proj\a.png" gives "D:\proj\".
                string[] split = selectPath.Split('\\');
                string folder = "";
                for (int i = 0; i < split.Length - 1; i++)
                {
                    folder += split[i] + "\\";
                }
                // The new base name is joined with the original extension, so the extension stays
                // because only the base name was edited.
                if (!FileClass.Rename(selectPath, folder + tbName.Text + (fileType == "" ? "" : "." + fileType)))
                {
                    // Rename reported failure, so a message is shown and the dialog stays open
                    // with isOk still false.
                    MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHONGXINMINGMING"), 1, 3, false, "", "", "");
                    return;
                }
                isOk = true;
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void tbName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // Enter runs the same path as the OK button. The null event args are fine because
                // btnOk_Click never reads them.
                btnOk_Click(sender, null);
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (isAdd == true)
            {
                // The same localized title chosen in the constructor is applied to LblTitle once
                // the window has loaded.
                LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_XINJIANWENJIANJIA");
            }
            else
            {
                LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_CHONGMINGMING");
            }
        }
    }
}
