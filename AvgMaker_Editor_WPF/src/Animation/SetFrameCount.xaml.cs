/*
 * Dialog for changing a frame count in steps. The count starts from the constructor argument, and
 * the step comes from nudFrameAdd (60 at load, kept within 1 to 360). The add and remove buttons
 * shift the count by the step and never let it drop below 1. The caller reads setFrameCount and
 * isOK after the window closes.
 */
using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.CommonUI;

namespace AvgMaker_Editor_WPF.Animation
{
    /// <summary>
    /// SetFrameCount.xaml 的交互逻辑
    /// </summary>
    public partial class SetFrameCount : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        public SetFrameCount(int count)
        {
            InitializeComponent();
            setFrameCount = count;
        }
        /// <summary>
        /// True only when closed through OK; any other way of closing leaves it false.
        /// </summary>
        public bool isOK = false;

        public int setFrameCount;
        /// <summary>
        /// Step size last accepted from nudFrameAdd; only this copy is clamped, not the control's
        /// own value.
        /// </summary>
        int countValue = 0;

        //窗体加载事件
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = "帧数设置";
            this.txbFrameCount.Text = setFrameCount.ToString();
            nudFrameAdd.Value = 60;
            countValue = 60;
        }

        private void nudFrameAdd_ValueChanged(object sender, EventArgs e)
        {
            if (nudFrameAdd.Value > 360)
            {
                countValue = 360;
            }
            else if(nudFrameAdd.Value < 1)
            {
                countValue = 1;
            }
            else
            {
                countValue = (int)nudFrameAdd.Value;
            }
        }
        /// <summary>
        /// 单击时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            setFrameCount = setFrameCount +countValue;
            if (setFrameCount <= 0)
            {
                setFrameCount = 1;
            }
            this.txbFrameCount.Text = setFrameCount.ToString();
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Example: count 50 minus step 60 gives -10, which is raised to 1.
            setFrameCount = setFrameCount - countValue;
            if (setFrameCount <= 0)
            {
                setFrameCount = 1;
            }
            this.txbFrameCount.Text = setFrameCount.ToString();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            isOK = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isOK = false;
            this.Close();
        }
    }
}
