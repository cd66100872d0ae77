/*
 * Lets the user place a picture element at an X/Y position and writes the choice into a
 * FloatButtonElementData. The picture is either an image path or a numbered string entry. The
 * constructor loads an existing element into the controls or starts a new picture-type one. The
 * radio handlers keep only the selected mode's text button enabled, and the confirm handler copies
 * the controls back into SourceData and closes with a true result.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// 添加的信息界面
    /// </summary>
    public partial class AddPictureWindow : BaseWindow
    {
        /// <summary>
        /// The element being edited. An element passed in is assigned directly, so confirming
        /// writes straight into the caller's object; cancelling leaves it untouched.
        /// </summary>
        public FloatButtonElementData SourceData;

        public AddPictureWindow(FloatButtonElementData elementData = null)
        {
            InitializeComponent();
            //设置当前的类
            if (elementData != null)
            {
                this.SourceData = elementData;
                //根据当前角色的类型设置内部值
                if (elementData.IsStrImage)
                {
                    //选中字符
                    this.StrAsImageRadioBtn.IsChecked = true;
                    this.StrAsImageTextButton.IsEnabled = true;
                    //图片内容
                    this.PathAsImageRadioBtn.IsChecked = false;
                    this.PathAsImageTextButton.IsEnabled = false;
                    // String mode has no picture, so the path button shows and returns the
                    // localized "none" text; the confirm handler never reads it in this mode.
                    this.PathAsImageTextButton.SetText( LangClass.GetResourceByKey("COMMON_NONE"),false);
                    this.PathAsImageTextButton.returns = new string[]{LangClass.GetResourceByKey("COMMON_NONE"),""};
                    this.StrAsImageTextButton.SetText(elementData.IndexOfStr);
                }
                else
                {
                    //选中图片
                    this.PathAsImageRadioBtn.IsChecked = true;
                    this.StrAsImageTextButton.IsEnabled = false;
                    //图片内容
                    this.PathAsImageTextButton.IsEnabled = true;
                    this.PathAsImageTextButton.SetText(elementData.Image,true);
                    this.PathAsImageTextButton.returns = new string[] { elementData.Image, "" };
                    // Placeholder only: BaseWindow_Loaded later sets this button to
                    // SourceData.IndexOfStr.
                    this.StrAsImageTextButton.SetText(0);
                }
                //初始化坐标
                this.XValueUpDown.Value = (double)elementData.X;
                this.YValueUpDown.Value = (double)elementData.Y;
            }
            else
            {
                this.PathAsImageRadioBtn.IsChecked = true;
                this.PathAsImageTextButton.IsEnabled = true;
                this.StrAsImageTextButton.IsEnabled = false;
                // A new element leaves the coordinate controls at their XAML defaults; the string
                // button is filled later in BaseWindow_Loaded.
                this.SourceData = new FloatButtonElementData( FloatButtonElementData.controlType.picture_type );
            }

        }

        #region 按钮事件
        /// <summary>
        /// 确定按钮
        /// </summary>
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            //向数据插入信息
            SourceData.X =(int) this.XValueUpDown.Value;
            SourceData.Y = (int)this.YValueUpDown.Value;
            //判断当前是那一种类型
            SourceData.IsStrImage = this.StrAsImageRadioBtn.IsChecked.Value;
            // Type is forced to picture_type whatever type the element came in with.
            SourceData.Type = FloatButtonElementData.controlType.picture_type;
            if (this.StrAsImageRadioBtn.IsChecked.Value == true)
            {
                //当类型是字符类型时
                SourceData.IsStrImage = true;
                // Expects returns[0] to hold an integer string, e.g. "3" gives IndexOfStr 3; this
                // branch has no null or length check.
                SourceData.IndexOfStr = int.Parse(this.StrAsImageTextButton.returns[0]);
            }
            else
            {
                SourceData.IsStrImage = false;
                // If the path button has returned nothing, Image keeps the value the element
                // already had.
                if(this.PathAsImageTextButton.returns != null && this.PathAsImageTextButton.returns.Length > 0)
                {
                    SourceData.Image = this.PathAsImageTextButton.returns[0];
                }
            }
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            this.DialogResult = true;
        }
        /// <summary>
        /// 取消按钮
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing without a DialogResult makes ShowDialog return false, and SourceData is not
            // written.
            this.Close();
        }


        #endregion

        /// <summary>
        /// The four radio handlers mirror the constructor: the checked mode's text button is
        /// enabled and the other disabled.
        /// </summary>
        private void PathAsImageRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            this.PathAsImageTextButton.IsEnabled = true;
        }

        private void PathAsImageRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            this.PathAsImageTextButton.IsEnabled = false;
        }

        private void StrAsImageRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            this.StrAsImageTextButton.IsEnabled = true;
        }

        private void StrAsImageRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            this.StrAsImageTextButton.IsEnabled = false;
        }

        private void YValueUpDown_ValueChanged(object sender, EventArgs e)
        {

        }

        private void XValueUpDown_ValueChanged(object sender, EventArgs e)
        {

        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = LangClass.GetResourceByKey("FLOAT_PICTUREELEMENT");
            // Runs after the constructor, so it replaces the SetText(0) placeholder with the
            // element's stored string index.
            this.StrAsImageTextButton.SetText(this.SourceData.IndexOfStr);
        }
    }
}
