/*
 * Lets the user pick a colour, a string index and an X/Y position for a string element, then
 * writes them into a FloatButtonElementData. The constructors load an existing element or create a
 * string-type one. Clicking the colour grid opens a colour selector and keeps the choice in
 * tempColor. The confirm handler turns tempColor into an "R,G,B" string and copies the other
 * controls into SourceData.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.ColorDialog;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// 添加的信息界面
    /// </summary>
    public partial class AddStringWindow : BaseWindow
    {
        //设置控件选中的颜色
        Color tempColor;
        /// <summary>
        /// As in the picture window, an element passed in is assigned directly, so confirming
        /// changes the caller's object.
        /// </summary>
        public FloatButtonElementData SourceData;//操作的信息源
        #region 初始化信息

        /// <summary>
        /// 初始化新的字符数据
        /// </summary>
        public AddStringWindow()
        {
            InitializeComponent();
            // tempColor stays at its default here, with R, G and B all 0, so confirming without
            // picking a colour stores "0,0,0".
            SourceData = new FloatButtonElementData(FloatButtonElementData.controlType.string_type);
        }
        /// <summary>
        /// 列项数据
        /// </summary>
        /// <param name="elementData"></param>
        public AddStringWindow(FloatButtonElementData elementData)
        {
            InitializeComponent();
            #region 初始化列表值
            //设置当前的类
            if (elementData != null)
            {
                //获取界面信息
                this.SourceData = elementData;
                //设置字符颜色
                this.ColorGrid.Background = FloatUtils.StringToColor(elementData.FontColor);
                // tempColor is taken from the grid only when StringToColor produced a
                // SolidColorBrush; otherwise it stays 0,0,0 even though the grid shows a colour.
                SolidColorBrush colorBrush = this.ColorGrid.Background as SolidColorBrush;
                if (colorBrush != null)
                {
                    tempColor = colorBrush.Color;
                }

                //设置字符索引
                this.StringTextButton.SetText(elementData.StrIndex);
                //初始化坐标
                this.XValueUpDown.Value = (double)elementData.X;
                this.YValueUpDown.Value = (double)elementData.Y;
            }
            else
            {
                this.SourceData = new FloatButtonElementData(FloatButtonElementData.controlType.string_type);
            }
            #endregion
        }
        
        #endregion
        #region 后台逻辑代码

        /// <summary>
        /// 颜色选择
        /// </summary>
        private void ColorGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //获取选中的真实颜色
            ColorSelectorWindow colordialog = new ColorSelectorWindow(true);
            colordialog.ShowDialog();
            // tempColor changes only when the selector reports isOk; closing it any other way
            // keeps the previous colour.
            if (colordialog.isOk == true)
            {
                // FromRgb makes the colour fully opaque and keeps only R, G and B, which is all
                // FontColor stores.
                tempColor = Color.FromRgb(colordialog.returnColor.R, colordialog.returnColor.G, colordialog.returnColor.B);
                this.ColorGrid.Background = new SolidColorBrush(tempColor);
            }
        }

        #endregion

        #region 按钮事件
        /// <summary>
        /// 确定按钮
        /// </summary>
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // The colour is written as decimal components joined by commas, e.g. R=255, G=128, B=0
            // gives "255,128,0".
            if (this.SourceData != null)
            {
                //设置字符颜色
                this.SourceData.FontColor = tempColor.R.ToString() + "," + tempColor.G.ToString() + "," + tempColor.B.ToString();
                //设置坐标
                this.SourceData.X = (int)this.XValueUpDown.Value;
                this.SourceData.Y = (int)this.YValueUpDown.Value;
                this.SourceData.Type = FloatButtonElementData.controlType.string_type;
                if (this.StringTextButton.returns != null && this.StringTextButton.returns.Length > 0)
                {
                    // The string index is replaced only when the button has returned a value, and
                    // returns[0] must parse as an integer.
                    SourceData.StrIndex = int.Parse(this.StringTextButton.returns[0]);
                }
            }
            // A true result closes the window; Cancel's Close gives a false result and leaves
            // SourceData as it was.
            this.DialogResult = true;
        }
        /// <summary>
        /// 取消按钮
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        #endregion

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = LangClass.GetResourceByKey("FLOAT_STRINGELEMENT");
            // Sets the string button again from SourceData after construction, so a new element
            // shows its default StrIndex.
            this.StringTextButton.SetText(this.SourceData.StrIndex);
        }
    }
}
