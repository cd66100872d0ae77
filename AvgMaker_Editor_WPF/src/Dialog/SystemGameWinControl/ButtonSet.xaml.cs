/*
 * Edits the talk window's system buttons, ButtonsEx entries 0 to 4, which the save, read, menu,
 * back-play and auto check boxes switch on or off. Each slot's name box picks a system button
 * image, and number boxes set the slots' position and spacing. The window keeps no data of its
 * own: the owner supplies GetTalkData, GetSetPic, GetSystemData and dialogMessageMode, and every
 * edit is written straight into the returned data before the picture object is asked to redraw.
 * Handlers return early until the window has loaded, so state set during construction never
 * reaches the still-null delegates. Outside free mode, position edits lay the present buttons out
 * as a row (X stepped by spacing) or a column (Y stepped).
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.MessageData;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System.Collections.Generic;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.MessageBox;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// ButtonSet.xaml 的交互逻辑
    /// </summary>
    public partial class ButtonSet : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// While false, closing the window only hides it, so that it can be shown again.
        /// </summary>
        public bool IsRealClose = true;

        /// <summary>
        /// Cancelling and hiding keeps the window and its control state alive for reuse.
        /// base.OnClosing still runs with Cancel set.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!IsRealClose)
            {
                e.Cancel = true;
                Visibility = Visibility.Hidden;
            }
            base.OnClosing(e);
        }

        private UCPicDrawContainer parentContainer;

        public UCPicDrawContainer ParentContainer
        {
            get { return parentContainer; }
            set { parentContainer = value; }
        }

		/// <summary>
		///     将按钮名字存放在hash表中,因为按钮相关性太强了,需要统一管理
		/// </summary>
		public Hashtable btnHash = new Hashtable();
		/// <summary>
		/// Maps the keys returned by dialogMessageMode.GetKey to the check box of the same button.
		/// txtBtnSave_SetOver looks a key up here to tick or untick that box.
		/// </summary>
		public Hashtable cbHash = new Hashtable();

		public List<AvgButtonIndex> dataBtnHash = new List<AvgButtonIndex>();
		/// <summary>
		///     得到对话信息
		/// </summary>
		public delegate TalkMessageData TalkData();
		/// <summary>
		/// The delegates below are supplied by the owner and are null after construction. Handlers
		/// call them again on each use rather than keeping the result.
		/// </summary>
		public TalkData GetTalkData;
		/// <summary>
		///     得到全图像
		/// </summary>
		public delegate SystemSetPic SetPic();
		public SetPic GetSetPic;
		/// <summary>
		/// Holds the image buttons and the key lookup. The layout methods skip every button while
		/// this is null, and skip each slot whose imageButtons entry is null.
		/// </summary>
		public DialogMessage dialogMessageMode;
		public delegate SystemData SetSystemData();
		public SetSystemData GetSystemData;

		/// <summary>
		/// Base Y per button index, passed to the picture by ChangeY. It needs an entry for every
		/// index that has an image button, or ChangeY throws.
		/// </summary>
		public List<int> DataBtnBaseYValue = new List<int>();
        public ButtonSet()
        {
            InitializeComponent();
            // Set before load, so cbRow_Checked returns at its IsLoaded guard. Row layout is the
            // default.
            cbRow.IsChecked = true;
           
        }
        private void cbMenu_Checked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnMenu.IsEnabled = true;
            GetSetPic().ChangeImgVisible(sender);
        }

        private void cbMenu_Unchecked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnMenu.IsEnabled = false;//将名字框禁用
			// Any exception from the lookups is ignored, so ChangeImgVisible below still runs.
			try
			{
				// Index 0 marks the slot as empty. Slot 2 belongs to the menu box, as slots 0, 1,
				// 3 and 4 belong to save, read, back-play and auto in the handlers below. The name
				// box is then reset to the name of Buttons[0].
				GetSystemData().Talk.TalkWin.ButtonsEx[2].Index = 0;
				txtBtnMenu.SetText(GetSystemData().Buttons[0].Name, false, 0);
			}
			catch (Exception)
			{
			}
			GetSetPic().ChangeImgVisible(sender);
        }
        private void cbSave_Checked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnSave.IsEnabled = true;//将名字框启用
            GetSetPic().ChangeImgVisible(this.cbSave);
        }

        private void cbSave_Unchecked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnSave.IsEnabled = false;//将名字框禁用
			try
			{
				GetSystemData().Talk.TalkWin.ButtonsEx[0].Index = 0;
				txtBtnSave.SetText(GetSystemData().Buttons[0].Name, false, 0);
			}
			catch (Exception)
			{
			}
			GetSetPic().ChangeImgVisible(sender);

        }
        private void cbRead_Checked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnRead.IsEnabled = true;//将名字框启用
            GetSetPic().ChangeImgVisible(this.cbRead);
        }

        private void cbRead_Unchecked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnRead.IsEnabled = false;//将名字框禁用
			try
			{
				GetSystemData().Talk.TalkWin.ButtonsEx[1].Index = 0;
				txtBtnRead.SetText(GetSystemData().Buttons[0].Name, false, 0);
			}
			catch (Exception)
			{
			}
			GetSetPic().ChangeImgVisible(sender);

        }
        private void cbBackPlay_Checked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnBackPlay.IsEnabled = true;//将名字框启用
            GetSetPic().ChangeImgVisible(this.cbBackPlay);
        }

        private void cbBackPlay_Unchecked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnBackPlay.IsEnabled = false;//将名字框禁用
			try
			{
				GetSystemData().Talk.TalkWin.ButtonsEx[3].Index = 0;
				txtBtnBackPlay.SetText(GetSystemData().Buttons[0].Name, false, 0);
			}
			catch (Exception)
			{
			}
			GetSetPic().ChangeImgVisible(this.cbBackPlay);

        }
        private void cbAuto_Checked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			this.txtBtnAuto.IsEnabled = true;//将名字框启用
            GetSetPic().ChangeImgVisible(this.cbAuto);
        }

        private void cbAuto_Unchecked(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
            this.txtBtnAuto.IsEnabled = false;//将名字框禁用
			try
			{
				GetSystemData().Talk.TalkWin.ButtonsEx[4].Index = 0;
				txtBtnAuto.SetText(GetSystemData().Buttons[0].Name, false, 0);
			}
			catch (Exception)
			{
			}
			GetSetPic().ChangeImgVisible(this.cbAuto);
        }
        private void txtBtnSave_SetOver(object sender, EventArgs e)
        {
            TextButton focusButton = (TextButton)sender;
            // Tag gives the ButtonsEx slot and returns[0] the chosen system button, where 0 means
            // none. For example, choosing 3 sets Index 3 and ticks the slot's box, while choosing
            // 0 unticks it, which also runs that box's Unchecked handler.
            int keys = dialogMessageMode.GetKey(focusButton, btnHash);
            int index = Convert.ToInt32(focusButton.Tag);
            int iindex = Convert.ToInt32(focusButton.returns[0]);
            
            GetTalkData().TalkWin.ButtonsEx[index].Index = iindex;
            GetSetPic().ChangeImgSource(focusButton, GetSystemData().Buttons,
                GlobalTempVar.ProjectPath, null, false, false);
            // A missing key makes the Hashtable return null, so no box is touched.
            if (cbHash[keys] is CheckBox)
            {
                (cbHash[keys] as CheckBox).IsChecked = iindex == 0 ? false : true;
            }

			//按钮变图
			dialogMessageMode.SetImageButtonInfo(keys);

			// Fixed layouts are recomputed so that a changed image stays in line with the group.
			if (this.cbFree.IsChecked == null || !this.cbFree.IsChecked.Value)
            {
                this.PosChanged();
            }
		}

        private void cbFree_Click(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			// This is the value after the click, so false means the user has just left free mode.
			bool isFreeMode = this.cbFree.IsChecked.Value;
			if (!isFreeMode)
            {
				MessageBoxEx messageBox = new MessageBoxEx(LangClass.GetResourceByKey("SYSGAME_ANNIUSHEZHI"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"),
					LangClass.GetResourceByKey("DIALOG_ZUOBIAOXIAOSHI"), 0, 0, false, "", "", "", false, false);
                messageBox.Owner = this;
                messageBox.ShowInTaskbar = false;
                messageBox.ShowDialog();
                // A true DialogResult keeps free mode off, and false ticks the box again. A null
                // result leaves the box indeterminate, which reaches the else branch below.
                this.cbFree.IsChecked = !messageBox.DialogResult;

			}
			// Spacing and direction are re-enabled only when leaving free mode actually took
			// effect.
			if (this.cbFree.IsChecked != null && !this.cbFree.IsChecked.Value)
            {
				this.nudWSpacing.IsEnabled = !isFreeMode;
                this.cbRow.IsEnabled = !isFreeMode;
            }
            // Ticking the box from code above also raises cbFree_Checked, which repeats this work.
            if (this.cbFree.IsChecked != null && this.cbFree.IsChecked.Value)
            {
				this.GetSetPic().IsCanMoveBtnGroup = false;
                GetSetPic().ChangeBtnEnable();
            }
            else
            {
                this.GetSetPic().IsCanMoveBtnGroup = true;
            }
        }

        /// <summary>
        /// The element named ImageButton2 is always enabled, and the other four follow the
        /// free-mode box.
        /// </summary>
        private void ChangeAllButtonEnable()
        {
            parentContainer.ChangeFreeStatus(true);
            parentContainer.ChangeElementEnableStatus("ImageButton2", true);
            parentContainer.ChangeElementEnableStatus("ImageButton0", cbFree.IsChecked.Value);
            parentContainer.ChangeElementEnableStatus("ImageButton1", cbFree.IsChecked.Value);
            parentContainer.ChangeElementEnableStatus("ImageButton3", cbFree.IsChecked.Value);
            parentContainer.ChangeElementEnableStatus("ImageButton4", cbFree.IsChecked.Value);
        }


        /// <summary>
        /// Both buttons only hide the window. Edits were already written to the data as they were
        /// made, so nothing is committed or rolled back here.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
			if (this != null)
			{
				this.Visibility = System.Windows.Visibility.Hidden;
			}
        }

        private void btnQuXiao_Click(object sender, RoutedEventArgs e)
        {
			if (this != null)
			{
				this.Visibility = System.Windows.Visibility.Hidden;
			}
        }

        private void nudWNameX_ValueChanged(object sender, EventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			// Only X is recomputed, and Y keeps its last layout.
			ChangeX((int)this.nudWNameX.Value);
        }

        private void nudWNameY_ValueChanged(object sender, EventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			ChangeY((int)this.nudWNameY.Value);
        }

		/// <summary>
		/// 修改X坐标
		/// </summary>
		/// <param name="x"></param>
		public void ChangeX(int x)
		{
			int j = 0;
			// In row mode j counts only present buttons, so empty slots leave no gaps. With x 100,
			// spacing 60 and image buttons at 0, 1 and 3, X becomes 100, 160 and 220. In column
			// mode every present button gets the same X.
			if (this.cbRow.IsChecked != null && this.cbRow.IsChecked.Value)
			{
				for (int i = 0; i < this.GetTalkData().TalkWin.ButtonsEx.Length; i++)
				{
					if(this.dialogMessageMode != null&&i < dialogMessageMode.imageButtons.Length&& dialogMessageMode.imageButtons[i] != null)
					{
						this.GetTalkData().TalkWin.ButtonsEx[i].X = x + j * (int)this.nudWSpacing.Value;
						GetSetPic().ChangeXYByAvgBtn(this.GetTalkData().TalkWin.ButtonsEx[i]);
						j++;
					}
					
				}
			}
			else
			{
				for (int i = 0; i < this.GetTalkData().TalkWin.ButtonsEx.Length; i++)
				{
					if (this.dialogMessageMode != null && i < dialogMessageMode.imageButtons.Length && dialogMessageMode.imageButtons[i] != null)
					{
						this.GetTalkData().TalkWin.ButtonsEx[i].X = x;
						GetSetPic().ChangeXYByAvgBtn(this.GetTalkData().TalkWin.ButtonsEx[i]);
					}
				}
			}
		}
		/// <summary>
		/// 修改Y坐标
		/// </summary>
		/// <param name="y"></param>
		public void ChangeY(int y)
		{
			int j = 0;
			// This mirrors ChangeX with the axes swapped: a row shares one Y, and a column steps Y
			// by spacing. Unlike ChangeX, the picture call also gets the button's base Y and the
			// talk window's Y.
			if (this.cbRow.IsChecked != null && this.cbRow.IsChecked.Value)
			{
				for (int i = 0; i < this.GetTalkData().TalkWin.ButtonsEx.Length; i++)
				{
					if (this.dialogMessageMode != null && i < dialogMessageMode.imageButtons.Length && dialogMessageMode.imageButtons[i] != null)
					{
						this.GetTalkData().TalkWin.ButtonsEx[i].Y = y;
						GetSetPic().ChangeXYByAvgBtn(this.GetTalkData().TalkWin.ButtonsEx[i],DataBtnBaseYValue[i], this.GetTalkData().TalkWin.Y);
					}
				}
			}
			else
			{
				for (int i = 0; i < this.GetTalkData().TalkWin.ButtonsEx.Length; i++)
				{
					if (this.dialogMessageMode != null && i < dialogMessageMode.imageButtons.Length && dialogMessageMode.imageButtons[i] != null)
					{
						// j counts only present buttons. With y 50, spacing 40 and image buttons
						// at 0 and 2, Y becomes 50 and 90.
						this.GetTalkData().TalkWin.ButtonsEx[i].Y = y + j * (int)this.nudWSpacing.Value;
						GetSetPic().ChangeXYByAvgBtn(this.GetTalkData().TalkWin.ButtonsEx[i], DataBtnBaseYValue[i], this.GetTalkData().TalkWin.Y);
						j++;
					}
				}
			}
		}

        private void cbRow_Click(object sender, RoutedEventArgs e)
        {
			if (!this.IsLoaded)
			{
				return;
			}
			// Switching between row and column returns to group dragging and at once lays the
			// buttons out in the new direction.
			this.GetSetPic().IsCanMoveBtnGroup = true;
			PosChanged();
        }

        public void PosChanged()
        {
            // Y is applied before X. Both calls touch only slots that have an image button.
            this.ChangeY((int)nudWNameY.Value);
            this.ChangeX((int)nudWNameX.Value);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
			this.LblTitle = LangClass.GetResourceByKey("SYSGAME_ANNIUSHEZHI");
			// Setting this once loaded makes row layout the default again whenever the window
			// loads.
			this.cbRow.IsChecked = true;
        }

		private void cbFree_Checked(object sender, RoutedEventArgs e)
		{
			// This runs on every check, including ones set from code, and once the window has
			// loaded turns off group dragging so each button moves on its own.
			bool isFreeMode = this.cbFree.IsChecked.Value;
			this.nudWSpacing.IsEnabled = !isFreeMode;
			this.cbRow.IsEnabled = !isFreeMode;

			if (!this.IsLoaded)
			{
				return;
			}
			this.GetSetPic().IsCanMoveBtnGroup = false;
			GetSetPic().ChangeBtnEnable();
		}

		private void nudWSpacing_ValueChanged(object sender, EventArgs e)
		{
			if (!this.IsLoaded)
			{
				return;
			}
			// Spacing matters only in fixed layouts.
			if(!this.cbFree.IsChecked.Value)
			{
				int newX = (int)this.nudWNameX.Value;
				int newY = (int)this.nudWNameY.Value;
				int j = 0;
				if (this.cbRow.IsChecked != null && this.cbRow.IsChecked.Value)
				{
					for (int i = 0; i < this.GetTalkData().TalkWin.ButtonsEx.Length; i++)
					{
						if (this.dialogMessageMode != null && i < dialogMessageMode.imageButtons.Length && dialogMessageMode.imageButtons[i] != null)
						{
							this.GetTalkData().TalkWin.ButtonsEx[i].X = newX + j * (int)this.nudWSpacing.Value;
							GetSetPic().ChangeXYByAvgBtn(this.GetTalkData().TalkWin.ButtonsEx[i]);
							j++;
						}
						// The shared coordinate is written to every entry, including slots without
						// an image button, which ChangeX and ChangeY leave untouched.
						this.GetTalkData().TalkWin.ButtonsEx[i].Y = newY;
					}
				}
				else
				{
					for (int i = 0; i < this.GetTalkData().TalkWin.ButtonsEx.Length; i++)
					{
						if (this.dialogMessageMode != null && i < dialogMessageMode.imageButtons.Length && dialogMessageMode.imageButtons[i] != null)
						{
							this.GetTalkData().TalkWin.ButtonsEx[i].Y = newY + j * (int)this.nudWSpacing.Value;
							GetSetPic().ChangeXYByAvgBtn(this.GetTalkData().TalkWin.ButtonsEx[i]);
							j++;
						}
						// This column-mode counterpart gives every entry the shared X, including
						// empty slots.
						this.GetTalkData().TalkWin.ButtonsEx[i].X = newX;
					}
				}
			}
		}

		private void cbRow_Checked(object sender, RoutedEventArgs e)
		{
			if (!this.IsLoaded)
			{
				return;
			}
			// Ticking row layout lets the buttons be dragged as one group again.
			this.GetSetPic().IsCanMoveBtnGroup = true;
		}
	}
}
