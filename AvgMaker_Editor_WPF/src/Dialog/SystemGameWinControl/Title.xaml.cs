using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// The title page tab: its background, its logo and its six buttons (start, load, CG, music,
    /// settings, exit), each a project button placed on the page.
    /// </summary>
    public partial class Title : UserControl
    {
        private static readonly string[] ButtonNames = { "开始游戏", "读取存档", "CG鉴赏", "音乐鉴赏", "系统设置", "退出游戏" };

        public delegate void ExecuteSetApp(bool f = true);
        public ExecuteSetApp SetApp;
        public delegate SystemData GetSystem();
        public GetSystem GetSystemData;

        private TitleData data;
        private SystemSetPic setPic;
        private bool isInit;
        private readonly TextButton[] txtBtnButtons = new TextButton[6];
        private readonly NumericUpDown[] nudXs = new NumericUpDown[6];
        private readonly NumericUpDown[] nudYs = new NumericUpDown[6];

        public Title()
        {
            InitializeComponent();
            for (int i = 0; i < ButtonNames.Length; i++)
            {
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
                row.Children.Add(new TextBlock { Text = ButtonNames[i], Width = 80, VerticalAlignment = VerticalAlignment.Center });
                txtBtnButtons[i] = new TextButton { Tag = i, Width = 110 };
                txtBtnButtons[i].SetOver += txtBtnButton_SetOver;
                row.Children.Add(txtBtnButtons[i]);
                row.Children.Add(new TextBlock { Text = "X", Width = 16, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                nudXs[i] = new NumericUpDown { Width = 50 };
                nudXs[i].ValueChanged += (sender, e) => ChangeXY((NumericUpDown)sender, true);
                row.Children.Add(nudXs[i]);
                row.Children.Add(new TextBlock { Text = "Y", Width = 16, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                nudYs[i] = new NumericUpDown { Width = 50 };
                nudYs[i].ValueChanged += (sender, e) => ChangeXY((NumericUpDown)sender, false);
                row.Children.Add(nudYs[i]);
                spButtons.Children.Add(row);
            }
        }

        /// <summary>
        /// Shows the title page's data; edits go to it directly.
        /// </summary>
        public void Update(TitleData titleData)
        {
            isInit = true;
            data = titleData;
            txtBtnTitlePic.SetText("Background\\" + data.TitlePic.name);
            txtBtnLogoPic.SetText("UI\\" + data.LogoPic.name);
            List<BindItem> bindList = new List<BindItem>
            {
                new BindItem(BindType.Image, "Background\\" + data.TitlePic.name, new Point(0, 0), txtBtnTitlePic, null, null, "", false),
                new BindItem(BindType.Image, "UI\\" + data.LogoPic.name, new Point(0, 0), txtBtnLogoPic, null, null, "", false)
            };
            List<AvgButton> buttons = GetSystemData().Buttons;
            for (int i = 0; i < txtBtnButtons.Length && i < data.ButtonsEx.Length; i++)
            {
                AvgButtonIndex button = data.ButtonsEx[i];
                txtBtnButtons[i].SetText(button.Index);
                nudXs[i].Value = button.X;
                nudYs[i].Value = button.Y;
                string picture = button.Index >= 0 && button.Index < buttons.Count ? "Button\\" + buttons[button.Index].NoneImage.name : "";
                bindList.Add(new BindItem(BindType.Image, picture, new Point(button.X, button.Y), txtBtnButtons[i], new object[] { nudXs[i], nudYs[i] }, null, button, true)
                {
                    CanClick = true,
                    ZIndex = 1
                });
            }
            InitSetPic();
            setPic.Init(bindList);
            isInit = false;
        }

        private void InitSetPic()
        {
            if (setPic != null)
            {
                return;
            }
            setPic = new SystemSetPic { IsDialogParent = false, Width = gridPre.Width, Height = gridPre.Height };
            setPic.OnChangeLocation += setPic_OnChangeLocation;
            gridPre.Children.Add(setPic);
        }

        /// <summary>
        /// A button dragged on the preview takes its new place (its X and Y boxes hold it).
        /// </summary>
        private void setPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            BindItem bindItem = sender as BindItem;
            AvgButtonIndex button = bindItem == null ? null : bindItem.BindData as AvgButtonIndex;
            if (button == null || bindItem.BindControlsXY == null)
            {
                return;
            }
            object[] boxes = (object[])bindItem.BindControlsXY;
            button.X = (int)((NumericUpDown)boxes[0]).Value;
            button.Y = (int)((NumericUpDown)boxes[1]).Value;
            SetApp?.Invoke(true);
        }

        private void ChangeXY(NumericUpDown box, bool isX)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(box, isX, true, false, true);
        }

        private void txtBtnButton_SetOver(object sender, EventArgs e)
        {
            TextButton txtBtn = (TextButton)sender;
            data.ButtonsEx[(int)txtBtn.Tag].Index = Convert.ToInt32(txtBtn.returns[0]);
            setPic.ChangeImgSource(txtBtn, GetSystemData().Buttons, GlobalTempVar.ProjectPath, null, false, false);
            SetApp?.Invoke(true);
        }

        private void txtBtnTitlePic_SetOver(object sender, EventArgs e)
        {
            data.TitlePic = new FileName(EventNewClass.GetUIFrom(txtBtnTitlePic.TextEX), RENVALOR.FileClass.GetSubFileName(txtBtnTitlePic.TextEX, GlobalTempVar.ProjectPath));
            setPic.ChangeImgSource(txtBtnTitlePic);
            SetApp?.Invoke(true);
        }

        private void txtBtnLogoPic_SetOver(object sender, EventArgs e)
        {
            data.LogoPic = new FileName(EventNewClass.GetUIFrom(txtBtnLogoPic.TextEX), RENVALOR.FileClass.GetSubFileName(txtBtnLogoPic.TextEX, GlobalTempVar.ProjectPath));
            setPic.ChangeImgSource(txtBtnLogoPic);
            SetApp?.Invoke(true);
        }
    }
}
