/*
 * A dialog with X, Y and Zoom numeric inputs for the selected element. Each value change passes
 * its numeric control to the CoverCanvas returned by GetSetPic. The opener must assign GetSetPic
 * before any value changes, because the handlers call it without a check.
 */
using System;
using System.Dynamic;
using System.Windows;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;

namespace AvgMaker_Editor_WPF.Dialog.CoverMake
{
    public partial class SetCoverDetial : BaseWindow
    {
        //Logical declare Start
        public delegate CoverCanvas SetPic();
        /// <summary>
        /// This is called on every value change, so it should return the canvas currently being
        /// edited.
        /// </summary>
        public SetPic GetSetPic = null;
        //Logical declare End

        #region InitControl()
        public SetCoverDetial()
        {
            InitializeComponent();
        }
        #endregion

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = "选中元素参数";
        }

        #region ֵڼ
        private void Num_X_ValueChanged(object sender, EventArgs e)
        {
            GetSetPic().ChangeXByNud(Num_X);
        }

        private void Num_Y_ValueChanged(object sender, EventArgs e)
        {
            GetSetPic().ChangeYByNud(Num_Y);
        }

        private void Num_Zoom_ValueChanged(object sender, EventArgs e)
        {
            GetSetPic().ChangeZoomByNud(Num_Zoom);
        }
        #endregion
    }
}
