/*
 * Exports one custom UI definition to an .ouiex file chosen in a save dialog. When any of its
 * controls flag index or string use, an ExportWindow first lets the user pick extra buttons and
 * pictures, whose global button indexes and file paths are passed to UIExClass.MakerUI with the
 * UI; otherwise MakerUI gets empty lists. A double-click on a checkbox opens the senior UI editor
 * over the global custom UI list.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace AvgMaker_Editor_WPF.FloatControl {
    using MELSAREL.AvgMaker.CommonUI.Root;
    using System.Windows.Controls;
    using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
    using MELSAREL.AvgMaker.DataStructure;
    using System.Collections.Generic;
    using AvgMaker_Editor_WPF.CustomUI;
    using MELSAREL.AvgMaker.DataStructure.EventListEasy;
    using MELSAREL.AvgMaker.DataStructure.GlobalObject;
    using System.Linq;
    using MELSAREL.MessageBox;

    public partial class ImportAndExportWindow : BaseWindow {
        public ImportAndExportWindow(List<CustomUIData> customUIDatas) {
            this.InitializeComponent();
            this._SourceData = customUIDatas;
        }
        /// <summary>
        /// List given to the constructor; export reads its entry at index 10.
        /// </summary>
        List<CustomUIData> _SourceData;

        private void ImportBtn_Click(object sender, RoutedEventArgs e) {
        }
        private void ExportBtn_Click(object sender, RoutedEventArgs e) {
            CustomUIData customUIData = this._SourceData[10];
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "导入导出(*.ouiex)|*.ouiex";
            dlg.FileName = customUIData.Name;
            dlg.Title = LangClass.GetResourceByKey("CUSTOMUI_SAVEUI");

            // ShowDialog returns bool?, so both cancel (false) and a dialog closed without a
            // result (null) stop here before anything is written.
            if (dlg.ShowDialog() != true)
                return;

            var uiex = new UIExClass();

            // Only UIs whose controls refer to indexed data ask which extra buttons and pictures
            // to bundle; cancelling that window aborts the export.
            if (IsUseIndex(customUIData)) {
                var exportWindow = new AvgMaker_Editor_WPF.CustomUI.ExportWindow();
                exportWindow.ShowDialog();
                if (!exportWindow.IsOk) {
                    return;
                }

                var otherBtnIndexs = new List<int>();
                // Each chosen button becomes its position in the global Buttons list, or -1 if not
                // found there.
                exportWindow.exBtnSelList.ToList().ForEach((avg) => {
                    otherBtnIndexs.Add(GetButtonsIndex(avg));
                });

                var otherPicName = new List<string>();
                exportWindow.exPicSelList.ToList().ForEach((i) => {
                    // Each chosen picture item must carry a ResItem in Tag, otherwise the cast
                    // throws.
                    var resItem = (ResItem)i.Tag;
                    otherPicName.Add(resItem.FilePath);
                });

                //防止空值
                otherBtnIndexs = otherBtnIndexs is null ? new List<int>() : otherBtnIndexs;
                otherPicName = otherPicName is null ? new List<string>() : otherPicName;

                // A success message is shown only when MakerUI returns true; a false result shows
                // nothing.
                if (uiex.MakerUI(dlg.FileName, customUIData, otherBtnIndexs, otherPicName))
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("CUSTOMUI_DAOCHUCHENGGONG") + "！");
            } else {
                var otherBtnIndexs = new List<int>();
                var otherPicName = new List<string>();

                if (uiex.MakerUI(dlg.FileName, customUIData, otherBtnIndexs, otherPicName))
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("CUSTOMUI_DAOCHUCHENGGONG") + "！");
            }
        }

        /// <summary>
        /// True on the first Button or Var control with IsUserIndex, or Picture control with
        /// IsUserString; an empty ControlList gives false.
        /// </summary>
        bool IsUseIndex(CustomUIData uiData) {
            foreach (var controlItem in uiData.ControlList) {
                if (controlItem.Type == CustomUIItem.controlType.Button && controlItem.IsUserIndex)
                    return true;

                if (controlItem.Type == CustomUIItem.controlType.Picture && controlItem.IsUserString)
                    return true;

                if (controlItem.Type == CustomUIItem.controlType.Var && controlItem.IsUserIndex)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Linear search by Equals returning the first match; for example, if avg equals
        /// Buttons[2], the result is 2; a null avg always gives -1.
        /// </summary>
        public int GetButtonsIndex(AvgButton avg) {
            for (var i = 0; i < GlobalTempVar.Pdata.System.Buttons.Count; i++) {
                if (GlobalTempVar.Pdata.System.Buttons[i].Equals(avg) && avg != null)
                    return i;
            }
            return -1;
        }

        private void CheckBoxGaoJiUI_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // Opens the editor modally, owned by this window and kept out of the taskbar, on the
            // global CUIList.
            var win = new CustomUI.SeniorUIMainWindow(GlobalTempVar.Pdata.System.CUIList, null) {
                ShowInTaskbar = false,
                Owner = this
            };
            win.ShowDialog();
        }
    }
}
