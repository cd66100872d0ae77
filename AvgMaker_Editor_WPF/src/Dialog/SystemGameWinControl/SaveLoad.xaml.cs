using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// The save and load page tab: its background, its back and close buttons and the number of
    /// save slots.
    /// </summary>
    public partial class SaveLoad : UserControl
    {
        private SaveLoadData data;
        private SystemSetPic setPic;
        private bool isInit;

        public SaveLoad()
        {
            InitializeComponent();
            txtBtnBack.Tag = "Back";
            txtBtnClose.Tag = "Close";
        }

        /// <summary>
        /// Shows the save and load page's data; edits go to it directly.
        /// </summary>
        public void Update(SaveLoadData saveLoadData)
        {
            isInit = true;
            data = saveLoadData;
            txtBtnBackPic.SetText("UI\\" + data.BackPic.name);
            txtBtnBack.SetText(data.BackButtonEx.Index);
            txtBtnClose.SetText(data.CloseButtonEx.Index);
            nudBackX.Value = data.BackButtonEx.X;
            nudBackY.Value = data.BackButtonEx.Y;
            nudCloseX.Value = data.CloseButtonEx.X;
            nudCloseY.Value = data.CloseButtonEx.Y;
            nudMax.Value = data.Max;
            List<BindItem> bindList = new List<BindItem>
            {
                new BindItem(BindType.Image, "UI\\" + data.BackPic.name, new Point(0, 0), txtBtnBackPic, null, null, "", false),
                ButtonItem(data.BackButtonEx, txtBtnBack, nudBackX, nudBackY),
                ButtonItem(data.CloseButtonEx, txtBtnClose, nudCloseX, nudCloseY)
            };
            if (setPic == null)
            {
                setPic = new SystemSetPic { IsDialogParent = false, Width = gridPre.Width, Height = gridPre.Height };
                setPic.OnChangeLocation += setPic_OnChangeLocation;
                gridPre.Children.Add(setPic);
            }
            setPic.Init(bindList);
            isInit = false;
        }

        private static BindItem ButtonItem(AvgButtonIndex button, TextButton txtBtn, NumericUpDown nudX, NumericUpDown nudY)
        {
            List<AvgButton> buttons = SystemGameWin.systemData.Buttons;
            string picture = button.Index >= 0 && button.Index < buttons.Count ? "Button\\" + buttons[button.Index].NoneImage.name : "";
            return new BindItem(BindType.Image, picture, new Point(button.X, button.Y), txtBtn, new object[] { nudX, nudY }, null, button, true)
            {
                CanClick = true,
                ZIndex = 1
            };
        }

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
        }

        private void nudX_ValueChanged(object sender, EventArgs e)
        {
            if (!isInit && setPic != null)
            {
                setPic.ChangeXYByNud((NumericUpDown)sender, true, true, false, true);
            }
        }

        private void nudY_ValueChanged(object sender, EventArgs e)
        {
            if (!isInit && setPic != null)
            {
                setPic.ChangeXYByNud((NumericUpDown)sender, false, true, false, true);
            }
        }

        private void nudMax_ValueChanged(object sender, EventArgs e)
        {
            if (!isInit && data != null)
            {
                data.Max = (int)nudMax.Value;
            }
        }

        private void txtBtnButton_SetOver(object sender, EventArgs e)
        {
            TextButton txtBtn = (TextButton)sender;
            AvgButtonIndex button = "Back".Equals(txtBtn.Tag) ? data.BackButtonEx : data.CloseButtonEx;
            button.Index = Convert.ToInt32(txtBtn.returns[0]);
            setPic.ChangeImgSource(txtBtn, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath, null, false, false);
        }

        private void txtBtnBackPic_SetOver(object sender, EventArgs e)
        {
            data.BackPic = new FileName(EventNewClass.GetUIFrom(txtBtnBackPic.TextEX), RENVALOR.FileClass.GetSubFileName(txtBtnBackPic.TextEX, GlobalTempVar.ProjectPath));
            setPic.ChangeImgSource(txtBtnBackPic);
        }
    }
}
