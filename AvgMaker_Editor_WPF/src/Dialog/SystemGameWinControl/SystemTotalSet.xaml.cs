/*
 * Edits the project-wide game settings held in a CydeZa.SystemData object. Update stores the
 * object, and Init copies its values into the checkboxes, combo boxes, font pickers, color
 * swatches and sound pickers, with _isInit set so that change handlers ignore those programmatic
 * updates. After that, each handler writes one control's value back into systemData, redraws the
 * text previews when a font, color or effect changes, and logs the edit. Other handlers import a
 * .oui UI file after backing up the current UI graphics, open the export and animation tools, and
 * check a sign code against a web service, keeping the result in IsCheck.
 */
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using MELSAREL.AvgMaker.CommonUI.ColorDialog;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using RENVALOR;
using System.Collections;
using AvgMaker_Editor_WPF.Animation;
using JalsaRia;
using AvgMaker_Editor_WPF.Root;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;
using CydeZa = MELSAREL.AvgMaker.DataStructure.CydeZa;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    ///     SystemTotalSet.xaml 的交互逻辑
    /// </summary>
    public partial class SystemTotalSet : UserControl
    {
        /// <summary>
        /// Prefix put in front of every log message written by this control, so the entries from
        /// this settings page can be told apart.
        /// </summary>
        public string logName = "数据库设置-总设-";
        /// <summary>
        /// The settings object the controls edit in place. Every handler reads or writes it
        /// directly, so Update must run before any handler fires, or they dereference null.
        /// </summary>
        public CydeZa.SystemData systemData;

        public SystemTotalSet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Entry point for showing a settings object. It keeps a reference to the given object
        /// rather than a copy, so edits made here change the caller's object.
        /// </summary>
        public void Update(CydeZa.SystemData system)
        {
            systemData = system;
            Init();
        }

        /// <summary>
        /// True only while Init is filling the controls. Handlers return early when it is set, so
        /// loading values does not write them back, log them or reset the code check.
        /// </summary>
        private bool _isInit;

        private void Init()
        {
            _isInit = true;
            txtTitle.Text = SystemGameWin.projectName;
            chbSkipTitle.IsChecked = systemData.IsTitle;
            che_OpenVit.IsChecked = systemData.OpenVit;
            chbInit.IsChecked = systemData.Init_savedata;
            chbAuto.IsChecked = systemData.Auto;
            BindMenuItem();
            txtBtnStartId.InitTextButton(systemData.StartMapId);
            lblSrceenMsg.Content = GetScreenStr();
            txtBtnFont.SetText(systemData.FontName, false);
            nudFontSize.Value = systemData.FontSize;

            // Fills in defaults for the second font pair. A null name falls back to the main font,
            // and a size of 0 falls back to the main size (for example, FontSize 24 with a stored
            // size of 0 gives 24). Both values are written back into Sldata, so the defaults are
            // kept.
            systemData.Sldata.CundangFontName = systemData.Sldata.CundangFontName ?? systemData.FontName;
            CunchudangTextBtn.SetText(systemData.Sldata.CundangFontName, false);
            systemData.Sldata.CundangFontSize = systemData.Sldata.CundangFontSize == 0 ? systemData.FontSize : systemData.Sldata.CundangFontSize;
            CunchudangNumUpDown.Value = systemData.Sldata.CundangFontSize;

            // The stored color strings are parsed and only R, G and B are used, so the swatches
            // are always drawn fully opaque.
            System.Drawing.Color c = systemData.FontColor_UI.StringToColor();
            rectUIColor.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
            c = systemData.FontColor_MSG.StringToColor();
            rectMsgColor.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
            BindEffects();
            RefreshFontImage();
            RefreshCundangFontImage();

            // The sound pickers show the file name under an SE\ prefix.
            txtBtnClickSE.SetText("SE\\" + systemData.EnterSE.Name.name, true);
            txtBtnMoveSE.SetText("SE\\" + systemData.MoveSE.Name.name, true);



            // A non-empty stored sign code turns on the checkbox and enables the text box and
            // check button. An empty code disables them. Both branches put the stored code into
            // the text box.
            if (!String.IsNullOrEmpty(GlobalTempVar.Pdata.sign_encode))
            {
                chbCode.IsChecked = txtCode.IsEnabled = btnCheckCode.IsEnabled = true;
                txtCode.Text = GlobalTempVar.Pdata.sign_encode;
            }
            else
            {
                chbCode.IsChecked = txtCode.IsEnabled = btnCheckCode.IsEnabled = false;
                txtCode.Text = GlobalTempVar.Pdata.sign_encode;
            }

            _isInit = false;
        }

        private void chbSkipTitle_Click(object sender, RoutedEventArgs e)
        {
            systemData.IsTitle = (bool)chbSkipTitle.IsChecked;
        }

        private void chbInit_Click(object sender, RoutedEventArgs e)
        {
            systemData.Init_savedata = (bool)chbInit.IsChecked;
        }

        private void chbAuto_Click(object sender, RoutedEventArgs e)
        {
            systemData.Auto = (bool)chbAuto.IsChecked;
        }

        /// <summary>
        /// Redraws the main font preview. It uses the message color for the text and a second brush
        /// derived from that color through ReColor. FontStyle is the effect index chosen in
        /// cboEffects.
        /// </summary>
        private void RefreshFontImage()
        {
            System.Drawing.Color c = systemData.FontColor_MSG.StringToColor();
            System.Windows.Media.Color cc1 = BrineLin.ColorClass.DrawColorToMediaColor(ColorClass.ReColor(c));
            imgFontPre.Source = ImageClass.DrawTextFont(LangClass.GetResourceByKey("COMMON_ORANGELIGHT"), systemData.FontName, systemData.FontSize, System.Windows.Media.Color.FromRgb(c.R, c.G, c.B), 0, 0, new Rect(0, 0, imgFontPre.Width, imgFontPre.Height), systemData.FontStyle, new SolidColorBrush(cc1));
        }

        /// <summary>
        /// Same drawing as RefreshFontImage, but with the name and size from Sldata and the same
        /// message color and FontStyle, shown in CunchudangImg.
        /// </summary>
        private void RefreshCundangFontImage()
        {
            System.Drawing.Color c = systemData.FontColor_MSG.StringToColor();
            System.Windows.Media.Color cc1 = BrineLin.ColorClass.DrawColorToMediaColor(ColorClass.ReColor(c));
            CunchudangImg.Source = ImageClass.DrawTextFont(LangClass.GetResourceByKey("COMMON_ORANGELIGHT"), systemData.Sldata.CundangFontName, systemData.Sldata.CundangFontSize, System.Windows.Media.Color.FromRgb(c.R, c.G, c.B), 0, 0, new Rect(0, 0, CunchudangImg.Width, CunchudangImg.Height), systemData.FontStyle, new SolidColorBrush(cc1));
        }

        /// <summary>
        /// Builds the menu choices. Item 0 always has Tag 10001. The other items are added only if
        /// CUIList exists and at least one story node has IsHard set: first an entry with Tag -1,
        /// then one entry per CUIList element, tagged with its list index.
        /// </summary>
        private void BindMenuItem()
        {
            bool b = false;
            for (int i = 0; i < GlobalObject.GlobalTempVar.Pdata.Story_tree.List.Count; i++)
            {
                if (GlobalObject.GlobalTempVar.Pdata.Story_tree.List[i].IsHard)
                {
                    b = true;
                    break;
                }
            }
            List<MELSAREL.User.ItemEx> list = new List<MELSAREL.User.ItemEx>
            {
                new MELSAREL.User.ItemEx(LangClass.GetResourceByKey("SYSGAME_TOTALSET_GAMEMENUITEM1"), 10001)
            };
            if (GlobalObject.GlobalTempVar.Pdata.System.CUIList != null &&
                b)
            {
                list.Add(new MELSAREL.User.ItemEx(LangClass.GetResourceByKey("SYSGAME_TOTALSET_GAMEMENUITEM2"), -1));
                for (int i = 0; i < GlobalObject.GlobalTempVar.Pdata.System.CUIList.Count; i++)
                {
                    // Labels are the one-based position padded to four digits, so index 0 named
                    // "Main" shows as "[0001]Main".
                    list.Add(new MELSAREL.User.ItemEx("[" + string.Format("{0:D4}", i + 1) + "]" +
                                             GlobalObject.GlobalTempVar.Pdata.System.CUIList[i].Name, i));
                }
            }
            cboMenu.ItemsSource = null;
            cboMenu.ItemsSource = list;
            cboMenu.SelectedValuePath = "Tag";
            cboMenu.DisplayMemberPath = "Name";
            // Maps the stored MenuIndex to a combo position. 10001 goes to position 0, and list
            // index n goes to n + 2 because of the two leading items (for example, MenuIndex 0
            // selects position 2).
            int cboindex = systemData.MenuIndex == 10001 ? 0 : systemData.MenuIndex + 2;
            // Falls back to the first item when the stored index points past the list. For
            // example, with only one item present, MenuIndex 3 gives position 5, which becomes 0.
            if (cboindex >= cboMenu.Items.Count)
            {
                cboindex = 0;
            }
            cboMenu.SelectedIndex = cboindex;
        }

        /// <summary>
        /// Returns the label of the first known screen size whose width and height both match the
        /// project's screen, or an empty string when none matches.
        /// </summary>
        private string GetScreenStr()
        {
            foreach (CydeZa.ScreenHash sh in ProjectClass.GetScreenHash())
            {
                if (sh.Width == GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width)
                {
                    if (sh.Height == GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
                    {
                        return sh.ToString();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// The order of these items must match the FontStyle values: the selected index is stored
        /// as FontStyle, and FontStyle is used as the selected index when loading.
        /// </summary>
        private void BindEffects()
        {
            cboEffects.Items.Clear();
            cboEffects.Items.Add(LangClass.GetResourceByKey("SYSGAME_TOTALSET_NOEFFECTS"));
            cboEffects.Items.Add(LangClass.GetResourceByKey("SYSGAME_TOTALSET_SHADOWBLACK"));
            cboEffects.Items.Add(LangClass.GetResourceByKey("SYSGAME_TOTALSET_SHADOWGRAY"));
            cboEffects.Items.Add(LangClass.GetResourceByKey("SYSGAME_TOTALSET_SHADOWWHITE"));
            cboEffects.Items.Add(LangClass.GetResourceByKey("SYSGAME_TOTALSET_STROKEBLACK"));
            cboEffects.Items.Add(LangClass.GetResourceByKey("SYSGAME_TOTALSET_STROKEGRAY"));
            cboEffects.Items.Add(LangClass.GetResourceByKey("SYSGAME_TOTALSET_STROKEWHITE"));

            // After the seven additions this is always true, so FontStyle must lie in 0 to 6 to
            // select an entry.
            if (cboEffects.Items.Count > 0)
            {
                cboEffects.SelectedIndex = systemData.FontStyle;
            }
        }

        /// <summary>
        /// The title is kept in SystemGameWin.projectName, not in systemData. It is stored trimmed.
        /// </summary>
        private void txtGameTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isInit)
            {
                return;
            }
            SystemGameWin.projectName = txtTitle.Text.Trim();
        }

        private void cboMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the routed SelectionChanged event as handled so it does not bubble to
            // enclosing selectors.
            e.Handled = true;
            if (_isInit)
            {
                return;
            }
            // Reads the Tag of the chosen item. Tag -1 (the second item) is saved as 10001, the
            // same value as the first item, and any other tag is saved as a CUIList index.
            int iIndex = Convert.ToInt32(((MELSAREL.User.ItemEx)cboMenu.SelectedItem).Tag.ToString());
            if (iIndex < 0)
            {
                iIndex = 10001;
            }
            systemData.MenuIndex = iIndex;
        }

        private void txtBtnStartId_SetOver(object sender, EventArgs e)
        {
            if (_isInit)
            {
                return;
            }
            // The picker's first return value is parsed as the story id. Non-numeric text makes
            // Convert.ToInt32 throw.
            systemData.StartMapId = Convert.ToInt32(txtBtnStartId.returns[0]);
            // Looks up the story node with that id only to put its name in the log. If no node
            // matches, nothing is logged, but the unsaved mark is still set.
            for (int i = 0; i < GlobalObject.GlobalTempVar.Pdata.Story_tree.List.Count; i++)
            {
                if (GlobalObject.GlobalTempVar.Pdata.Story_tree.List[i].Id == systemData.StartMapId)
                {
                    // 编辑器行为记录
                    LogClass.AddLog(LogClass.OperationType.SET, "游戏起始剧情", logName + "起始剧情ID："+ systemData.StartMapId.ToString() +"_名称："+ GlobalObject.GlobalTempVar.Pdata.Story_tree.List[i].Name);
                    break;
                }
            }
            ProjectClass.SetUnSaveText();
        }

        private void txtBtnFont_SetOver(object sender, EventArgs e)
        {
            if (_isInit)
            {
                return;
            }
            systemData.FontName = txtBtnFont.returns[0];
            RefreshFontImage();
            // 编辑器行为记录
            LogClass.AddLog(LogClass.OperationType.SET, "设置字体", logName + "字体：" + systemData.FontName );
        }

        private void nudFontSize_ValueChanged(object sender, EventArgs e)
        {
            if (_isInit)
            {
                return;
            }
            // The numeric box value is cast to int, so any fractional part is dropped.
            systemData.FontSize = (int)nudFontSize.Value;
            RefreshFontImage();
            // 编辑器行为记录
            LogClass.AddLog(LogClass.OperationType.SET, "设置字体大小", logName + "字体大小：" + systemData.FontSize.ToString());
        }

        private void rectColor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetColor(sender, true);
        }

        private void rectUIColor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetColor(sender, false);
        }

        /// <summary>
        /// Shared by both swatches. isMsg chooses which color string is updated. The clicked
        /// Rectangle is repainted only when the dialog returns OK.
        /// </summary>
        private void SetColor(object sender, bool isMsg)
        {
            ColorSelectorWindow wColor = new ColorSelectorWindow(true);
            wColor.ShowDialog();
            if (wColor.isOk)
            {
                ((Rectangle)sender).Fill = new SolidColorBrush(wColor.returnColor);
                if (isMsg)
                {
                    // Colors are stored as strings built from R, G and B only. Only the message
                    // color feeds the previews, so only this branch redraws them.
                    systemData.FontColor_MSG = System.Drawing.Color.FromArgb(wColor.returnColor.R, wColor.returnColor.G, wColor.returnColor.B).ColorToString(true);
                    RefreshFontImage();
                    RefreshCundangFontImage();
                }
                else
                {
                    systemData.FontColor_UI = System.Drawing.Color.FromArgb(wColor.returnColor.R, wColor.returnColor.G, wColor.returnColor.B).ColorToString(true);
                }
            }
        }

        private void cboEffects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (_isInit)
            {
                return;
            }
            // Stores the effect as the combo index and redraws both previews, since both use
            // FontStyle.
            systemData.FontStyle = cboEffects.SelectedIndex;
            RefreshFontImage();
            RefreshCundangFontImage();
        }

        private void txtBtnClickSE_SetOver(object sender, EventArgs e)
        {
            if (_isInit)
            {
                return;
            }
            // SetSound changes the MusicItem held in systemData in place, so the log below reads
            // the new name and volume.
            SetSound(systemData.EnterSE, txtBtnClickSE.returns);
            // 编辑器行为记录
            LogClass.AddLog(LogClass.OperationType.SET, "确定音效设置", logName + "确定音效：" + systemData.EnterSE.Name + " 音量：" + systemData.EnterSE.Volume.ToString());
        }

        private void txtBtnMoveSE_SetOver(object sender, EventArgs e)
        {
            if (_isInit)
            {
                return;
            }
            SetSound(systemData.MoveSE, txtBtnMoveSE.returns);
            // 编辑器行为记录
            LogClass.AddLog(LogClass.OperationType.SET, "鼠标经过音效设置", logName + "鼠标经过音效：" + systemData.MoveSE.Name + " 音量："+ systemData.MoveSE.Volume.ToString());
        }

        /// <summary>
        /// Expects s[0] to be the chosen file path and s[1] the volume. The name is built from
        /// GetUIFrom of the path and the path's GetSubFileName against the project path. A
        /// non-numeric volume makes Convert.ToInt32 throw.
        /// </summary>
        public void SetSound(MusicItem Oldm, string[] s)
        {
            Oldm.Name = new FileName(EventNewClass.GetUIFrom(s[0]), s[0].GetSubFileName(GlobalObject.GlobalTempVar.ProjectPath));
            Oldm.Volume = Convert.ToInt32(s[1]);
        }

        /// <summary>
        /// Imports a .oui file in three steps: back up the current UI, optionally continue after a
        /// failed backup, then validate and load. Any exception along the way is caught by the
        /// handler at the end and shown with its message.
        /// </summary>
        private void btnImportOUI_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool b = false;
                bool loadResult = false;
                MELSAREL.AvgMaker.CommonUI.Root.UIClass ui = new MELSAREL.AvgMaker.CommonUI.Root.UIClass();
                LogClass.AddLog(LogClass.OperationType.SET, "ImportUI", "ImportUI" );
  
                Microsoft.Win32.OpenFileDialog o = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "橙光UI文件(*.oui)|*.oui",
                    Title = LangClass.GetResourceByKey("DIALOG_DAKAIUIWENJIAN")
                };
                if ((bool)o.ShowDialog() && !string.IsNullOrEmpty(o.FileName))
                {
                    MELSAREL.AvgMaker.CommonUI.Root.UIClass ui1 = new MELSAREL.AvgMaker.CommonUI.Root.UIClass();

                    // The backup goes into a fixed folder under the project path. Each run adds a
                    // name stamped to fractions of a second, so separate imports do not overwrite
                    // each other.
                    string backdir =
                        GlobalObject.GlobalTempVar.Pdata.Project_path + "\\橙光UI备份";
                    string d = $"{DateTime.Now:yyyy_MM_dd_HH-mm_ss_ffff}";
                    backdir.BuildDir();
                    string f = GlobalObject.GlobalTempVar.Pdata.Project_path + "\\橙光UI备份\\橙光UI备份_" + d;

                    // ui1 writes the backup .oui with a blank 960×540 bitmap. loadResult keeps
                    // whether that worked, while b can later be replaced by the user's answer.
                    loadResult = b = ui1.MakerUI(f + ".oui",
                        LangClass.GetResourceByKey("DIALOG_BEIFEN"), new System.Drawing.Bitmap(960, 540));
                    if (b)
                    {
                        // A folder with the same stamped name receives copies of the Button, UI,
                        // System and Other graphics folders.
                        f.BuildDir();
                        (f + "\\Button").BuildDir();
                        (f + "\\UI").BuildDir();
                        (f + "\\System").BuildDir();
                        (f + "\\Other").BuildDir();

                        (GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button")
                            .CopyDir(f + "\\Button");
                        (GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\UI").CopyDir(f + "\\UI");
                        (GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\System")
                            .CopyDir(f + "\\System");
                        (GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Other")
                            .CopyDir(f + "\\Other");
                    }
                    else
                    {
                        // When the backup fails, the dialog's OK result decides whether the import
                        // still goes ahead.
                        MessageBoxEx wm = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                            LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                            LangClass.GetResourceByKey("DIALOG_BEIFENUISHIBAIDAORU"), 1, 2, false);
                        (wm).ShowDialog();
                        b = wm.IsOk;
                    }

                    if (b)
                    {
                        // The chosen file is validated first. If validation fails, a topmost
                        // message is shown and nothing is loaded.
                        if (!ui.LoadDataCheck(o.FileName))
                        {
                            Window win = new MessageBoxEx((string)Application.Current.Resources["DIALOG_CHENGGUANGGONGJU"], (string)Application.Current.Resources["COMMON_YOUQINGTISHI"], (string)Application.Current.Resources["OUI_CHANGEFAILEDFENBIANLVBUTONG"], 1, 3, false);
                            win.Topmost = true;
                            win.ShowDialog();
                            return;
                        }
                        if (!ui.LoadUI(o.FileName))
                        {
                            return;
                        }

                        // The backup path is mentioned in the success message only when the backup
                        // was written.
                        if (loadResult)
                        {
                            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_DAORUUI") + "\n" + LangClass.GetResourceByKey("DIALOG_UIZIDONGBEIFEN") + "\n\n" + LangClass.GetResourceByKey("DIALOG_LUJING") + GlobalObject.GlobalTempVar.Pdata.Project_path + "\\橙光UI备份", 1, 3, false);

                        }
                        else
                        {
                            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_DAORUUI"), 1, 3, false);
                        }

                        ProjectClass.SetUnSaveText();
                        // The editor-wide copies are rebuilt from the freshly loaded project data.
                        // This control's systemData gets only the two font colors, which are then
                        // used to redraw the preview and swatches.
                        SystemGameWin.systemData = (CydeZa.SystemData)GlobalObject.GlobalTempVar.Pdata.System.DeepCopy();
                        systemData.FontColor_MSG = GlobalObject.GlobalTempVar.Pdata.System.FontColor_MSG;
                        systemData.FontColor_UI = GlobalObject.GlobalTempVar.Pdata.System.FontColor_UI;
                        imgFontPre.Source = null;
                        RefreshFontImage();
                        System.Drawing.Color c = systemData.FontColor_UI.StringToColor();
                        rectUIColor.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
                        c = systemData.FontColor_MSG.StringToColor();
                        rectMsgColor.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
                        // Image caches are cleared so that later drawing reads the newly imported
                        // graphics rather than cached ones.
                        ImageClass.ClearCache();
                        ImageClass.ClearBigImageCache();
                        // Only the mall model that matches the project's IsMallNew flag is
                        // re-copied.
                        if (GlobalObject.GlobalTempVar.Pdata.IsMallNew)
                        {
                            SystemGameWin.gameMallNewModel =
                                (CydeZa.MallNewClass.GameMallNewModel)
                                    GlobalObject.GlobalTempVar.GameMallNew.DeepCopy();
                        }
                        else
                        {
                            SystemGameWin.appGameMall =
                                    (CydeZa.MallClass.GameMallModel)(GlobalObject.GlobalTempVar.GameMall.DeepCopy());

                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_DAORUUISHIBAI") + "\n" + exception.Message, 1, 3, false);
            }
        }

        private void btnExportOUI_Click(object sender, RoutedEventArgs e)
        {
            // 编辑器行为记录
            LogClass.AddLog(LogClass.OperationType.SET, "ExportUI", "ExportUI");

            // Export is handled entirely by the modal ExportUIWindow.
            ExportUIWindow ew = new ExportUIWindow();
            ew.ShowDialog();
        }



        private void chbCode_Checked(object sender, RoutedEventArgs e)
        {
            txtCode.IsEnabled = btnCheckCode.IsEnabled = (bool)chbCode.IsEnabled;
        }

        private void btnCheckCode_Click(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace-only code shows an error image and message without any
            // request being sent.
            if (txtCode.Text.Trim() == "")
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/StaticResource/Bitmap/sys_code_error.png");
                bi.EndInit();
                imgCheckResult.Source = bi;
                lblCodeMsg.Content = LangClass.GetResourceByKey("SYSGAME_TOTALSET_REGGODETIPSNULL");
                return;
            }
            // The query is signed with MakeSignMd5 over the action and code part, and the
            // signature is sent as the sign parameter.
            string url = "action=check_sign_encode&sign_encode=" + txtCode.Text;
            int nRead;
            Hashtable ht = Utils.JsonToHash(WebClass.RequestURL(GlobalObject.GlobalTempVar.Baseurl + url + "&sign=" + WebClass.MakeSignMd5(url), out nRead));
            // The code counts as valid only when the JSON reply parses and its status is "1". A
            // null reply, a missing status or any other value leads to the invalid message.
            if (ht != null &&
                ht["status"] != null &&
                ht["status"].ToString() == "1")
            {
                lblCodeMsg.Content = LangClass.GetResourceByKey("COMMON_YOUXIAO");
                // IsCheck is only set to true here. Editing the code text clears it again.
                IsCheck = true;
            }
            else
            {
                lblCodeMsg.Content = LangClass.GetResourceByKey("COMMON_WUXIAO");
            }
        }

        /// <summary>
        /// True after a successful server check of the current code text, and false after any edit
        /// of that text.
        /// </summary>
        public bool IsCheck = false;

        /// <summary>
        /// Any edit invalidates an earlier check: the flag, the result image and the message are
        /// all reset.
        /// </summary>
        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isInit)
            {
                return;
            }
            IsCheck = false;
            lblCodeMsg.Content = LangClass.GetResourceByKey("DIALOG_KEGAI");
            imgCheckResult.Source = null;
        }

        private void btnOpenOafMaker_Click(object sender, RoutedEventArgs e)
        {
            MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), "Open OafMaker", 1, 3, false);

        }

        /// <summary>
        /// The Checked and Unchecked handlers both copy the checkbox state into OpenVit.
        /// </summary>
        private void che_OpenVit_Checked(object sender, RoutedEventArgs e)
        {
            systemData.OpenVit = (bool)che_OpenVit.IsChecked;
        }

        private void che_OpenVit_Unchecked(object sender, RoutedEventArgs e)
        {
            systemData.OpenVit = (bool)che_OpenVit.IsChecked;
        }

        private void btnGifMaker_Click(object sender, RoutedEventArgs e)
        {
            
            // The tool opens as a modal dialog hidden from the taskbar.
            OAFMakerMainForm form = new OAFMakerMainForm();
            form.ShowInTaskbar = false;
            form.ShowDialog();

        }

        /// <summary>
        /// Unlike most handlers, this one writes the font name both to systemData and to the global
        /// project's Sldata.
        /// </summary>
        private void CunchudangTextBtn_SetOver(object sender, EventArgs e)
        {
            if (_isInit) return;
            systemData.Sldata.CundangFontName = CunchudangTextBtn.returns[0];
            GlobalObject.GlobalTempVar.Pdata.System.Sldata.CundangFontName = CunchudangTextBtn.returns[0];
            RefreshCundangFontImage();
            // 编辑器行为记录
            LogClass.AddLog(LogClass.OperationType.SET, "设置存档字体", logName + "字体：" + systemData.Sldata.CundangFontName);
        }

        /// <summary>
        /// As with the font name, the size is written both to systemData and to the global
        /// project's Sldata, truncated to int, before the preview is redrawn.
        /// </summary>
        private void CunchudangNumUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (_isInit) return;
            systemData.Sldata.CundangFontSize = (int)CunchudangNumUpDown.Value;
            GlobalObject.GlobalTempVar.Pdata.System.Sldata.CundangFontSize = (int)CunchudangNumUpDown.Value;
            RefreshCundangFontImage();
            // 编辑器行为记录
            LogClass.AddLog(LogClass.OperationType.SET, "设置存档字体大小", logName + "字体大小：" + systemData.Sldata.CundangFontSize.ToString());
        }
    }
}
