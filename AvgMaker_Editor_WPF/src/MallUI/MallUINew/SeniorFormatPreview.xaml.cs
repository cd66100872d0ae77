/*
 * Shows a full-size preview of a mall layout in a window sized to the project's screen resolution.
 * The constructor stores the model and the detail flag. On Loaded the window is sized and centred
 * on the primary screen, and then GameMallNewClass draws the preview canvas at that resolution
 * into pnlPreview. Any mouse press on the preview closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew
{
    /// <summary>
    /// 资源预览
    /// </summary>
    public partial class SeniorFormatPreview : BaseWindow
    {
        private MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass.GameMallNewModel appGameMall;
        bool isDetailPre = false;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="gameMallNewModel">预览内容对象</param>
        public SeniorFormatPreview(MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass.GameMallNewModel gameMallNewModel, bool isDetailPreview)
        {
            InitializeComponent();

            // With no model, the fields keep their defaults: appGameMall stays null and
            // isDetailPre stays false.
            if (gameMallNewModel == null)
            {
                return;
            }

            appGameMall = gameMallNewModel;
            isDetailPre = isDetailPreview;
        }

        #region 窗口加载,初始化默认数据
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //设置自身的大小及位置
            SetWindowWHLocation();

            //绘制预览
            Root.GameMallNewClass gameMallNewClass = new Root.GameMallNewClass();
            // The canvas is drawn at the project screen size, the same size SetWindowWHLocation
            // gives the window's client area.
            Canvas p = gameMallNewClass.CreatePreview(appGameMall, GlobalTempVar.Pdata.Screen_hash.Width, GlobalTempVar.Pdata.Screen_hash.Height, isDetailPre);
            this.pnlPreview.Children.Add(p);
            
        }
        #endregion

        /// <summary>
        /// 设置样式窗体的大小和位置信息
        /// </summary>
        private void SetWindowWHLocation()
        {
            // Adds the border on both sides, plus the caption height for the window height, so the
            // client area matches the project screen size.
            this.Width = GlobalTempVar.Pdata.Screen_hash.Width + System.Windows.SystemParameters.BorderWidth * 2;
            this.Height = GlobalTempVar.Pdata.Screen_hash.Height + System.Windows.SystemParameters.CaptionHeight + System.Windows.SystemParameters.BorderWidth * 2;

            //获取显示器别表信息
            double screenWidth = System.Windows.SystemParameters.PrimaryScreenWidth, screenHeight = System.Windows.SystemParameters.PrimaryScreenHeight;

            //自身窗体大小
            System.Double hostWidth = this.Width, hostHeight = this.Height;

            //设置窗体位置居中
            this.Left = screenWidth / 2 - hostWidth / 2;
            // Left and Top centre the window; for example, a 1920-wide screen and a 1282-wide
            // window give a Left of 319.
            this.Top = screenHeight / 2 - hostHeight / 2;
        }

        /// <summary>
        /// 预览Grid点击关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pnlPreview_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
