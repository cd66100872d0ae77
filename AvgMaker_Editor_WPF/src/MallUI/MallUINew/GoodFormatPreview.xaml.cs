/*
 * Shows a read-only preview of one mall format item before the user picks it. The constructor
 * stores the format model, the item count and a display mode. The Loaded handler then fills in the
 * name, the count and the author link, and draws the preview into previewBorder. That work must
 * wait for layout, because both the name shortening and the preview size read the ActualWidth and
 * ActualHeight of controls. The two ContextChanged overloads shorten text to fit a sixth of
 * gridInfo's width and move the full text into a tooltip, while the OK button reports acceptance
 * through DialogResult.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MELSAREL.AvgMaker.CommonUI.Root;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew
{
    /// <summary>
    /// 精品版式预览
    /// </summary>
    public partial class GoodFormatPreview : BaseWindow
    {
        /// <summary>
        /// Preview source used when showType is 0; it stays null when the constructor got no usable
        /// model.
        /// </summary>
        private MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass.GameMallNewModel appGameMall;
        /// <summary>
        /// The whole format model; Loaded checks it for null to decide whether to close.
        /// </summary>
        private MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass.FormatModel mallNewModel;
        private int showType;

        /// <summary>
        /// Shown in lbCount; the default of 6 remains only when no usable model was given.
        /// </summary>
        private int goodCount = 6;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="gameMallNewModel">预览内容对象</param>
        public GoodFormatPreview(MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass.FormatModel gameMallNewModel, int count, int type)
        {
            InitializeComponent();

            

            // Without a model the window closes as soon as it has loaded; a window closed before
            // it is shown could not be shown at all.
            if (gameMallNewModel == null || gameMallNewModel.MallNewModel == null)
            {
                // Reports the failure; mallNewModel stays null here, which is what Loaded checks.
                MELSAREL.MessageBox.MELSARELMessageBox.Show("", "无法预览", "获取预览图失败");
            }
            else
            {
                appGameMall = gameMallNewModel.MallNewModel;
                mallNewModel = gameMallNewModel;
                // The count is taken only together with a valid model.
                goodCount = count;
            }
            showType = type;
        }

        #region 窗口加载事件,初始化默认数据
        ///<summary>
        /// 窗口加载事件,初始化默认数据
        ///</summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (mallNewModel == null)
            {
                this.Close();
                return;
            }
            #region 初始化自身
            // The title text comes from the language resources by key.
            this.LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("MALLNEW_XUANZHONGBANSHIYULAN");

            lbName.Content = mallNewModel.Goods_name;
            // Shortening happens here rather than in the constructor because it measures against
            // gridInfo.ActualWidth, which is 0 before layout.
            ContextChanged(lbName);

            lbCount.Content = goodCount;
            
            string uri = string.Format("http://www.rpg-community.example/friend/{0}", mallNewModel.Author_id);
            // If the author id gives an invalid URI, the exception is swallowed and NavigateUri
            // keeps whatever value it had.
            try
            {
                authorLink.NavigateUri = new Uri(uri);

            }
            catch { }
            // Replaces the link text with the author name as a single Run, which is the shape the
            // hyperlink overload of ContextChanged reads through FirstInline.
            authorLink.Inlines.Clear();
            authorLink.Inlines.Add(mallNewModel.Author_name);
            ContextChanged(authorLink, authorLink.Parent as TextBlock);
            #endregion

            #region 预览窗口容器
            //绘制预览
            Root.GameMallNewClass gameMallNewClass = new Root.GameMallNewClass();
            // A showType of 0 draws the mall layout from the model without detail mode; any other
            // value shows the format's big preview image.
            if (showType == 0)
            {
                // ActualWidth and ActualHeight are truncated to int, so a width of 412.6 becomes
                // 412.
                previewBorder.Child = gameMallNewClass.CreatePreview(appGameMall, (int)previewBorder.ActualWidth, (int)previewBorder.ActualHeight, false);
            }
            else
            {
                previewBorder.Child = GoodFormat.CreatePreview((int)previewBorder.ActualWidth, (int)previewBorder.ActualHeight, mallNewModel.Big_preview_image);
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// "就它了"按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // When the window is shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true; btnClose_Click leaves it unset.
            this.DialogResult = true;
        }



        /// <summary>
        /// 根据控件宽度自动截断名字
        /// </summary>
        private void ContextChanged(System.Windows.Controls.Label label)
        {
            // The original text is kept so that a shortened name can show it in full as a tooltip.
            string oldContext = label.Content.ToString();
            string newContext = string.Empty;
            //获取游戏名字的宽度
            Size size = BrineLin.ImageClass.GetTextSize(label.Content.ToString(), label.FontFamily.Source, (int)label.FontSize);
            // The limit is a sixth of gridInfo's width less 5 pixels, so a width of 600 gives 95.
            // Each pass strips trailing dots, drops one more character, adds "..." again and
            // re-measures with the label's font, so "Hello" becomes "Hell..." and then "Hel...".
            while (size.Width > gridInfo.ActualWidth / 6 - 5)
            {
                newContext = label.Content.ToString().TrimEnd('.');
                label.Content = newContext.Remove(newContext.Length - 1, 1) + "...";
                size = BrineLin.ImageClass.GetTextSize(label.Content.ToString(), label.FontFamily.Source, (int)label.FontSize);
            }
            // The tooltip is set only when the text changed; otherwise it is cleared so an earlier
            // tooltip does not stay.
            if (oldContext != label.Content.ToString())
            {
                label.ToolTip = oldContext;
            }
            else
            {
                //将控件的ToolTip显示置空
                label.ToolTip = null;
            }
        }

        /// <summary>
        /// 根据控件宽度自动截断名字
        /// </summary>
        private void ContextChanged(Hyperlink hyperlink, TextBlock tbLink)
        {
            // Reads the text through the first Run; Inlines.Add with a string creates a Run, so
            // the cast still holds after the loop rebuilds the inlines.
            string oldContext = (hyperlink.Inlines.FirstInline as Run).Text.ToString();
            string newContext = string.Empty;
            //获取游戏名字的宽度
            Size size = BrineLin.ImageClass.GetTextSize(oldContext, hyperlink.FontFamily.Source, (int)hyperlink.FontSize);
            // Uses the same shortening as the Label overload, with a 2-pixel margin instead of 5;
            // each pass clears the inlines and rebuilds them as one Run.
            while (size.Width > gridInfo.ActualWidth / 6 - 2)
            {
                newContext = (hyperlink.Inlines.FirstInline as Run).Text.ToString().TrimEnd('.');
                hyperlink.Inlines.Clear();
                hyperlink.Inlines.Add(newContext.Remove(newContext.Length - 1, 1) + "...");

                size = BrineLin.ImageClass.GetTextSize((hyperlink.Inlines.FirstInline as Run).Text.ToString(), hyperlink.FontFamily.Source, (int)hyperlink.FontSize);
            }
            if (oldContext != (hyperlink.Inlines.FirstInline as Run).Text.ToString())
            {
                hyperlink.ToolTip = oldContext;
            }
            else
            {
                //将控件的ToolTip显示置空
                hyperlink.ToolTip = null;
            }
        }

        /// <summary>
        /// 作者超链接点击事件
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void authorLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands the link's absolute URI to Process.Start; any failure is ignored,
                // including the case where NavigateUri was never set because building the URI
                // failed.
                ProcessStartInfo Info = new ProcessStartInfo((sender as Hyperlink).NavigateUri.AbsoluteUri);
                Process.Start(Info);
            }
            catch (Exception)
            {

            }
        }
    }
}
