/*
 * Edits a variable-bar element in a FloatButtonElementData: a background image, a scroll image,
 * two integer values and an X/Y position. Its Image, FontColor, StrIndex and VarIndex fields are
 * reused to hold these. Both constructors set SourceData and then call InitControl, which fills
 * the controls from it. The confirm handler will not close until both images are chosen, and then
 * it writes the controls back.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using System;
using System.Windows;
using System.Windows.Controls;
using RENVALOR;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// 添加的信息界面
    /// </summary>
    public partial class AddVarBarWindow : BaseWindow
    {
        /// <summary>
        /// Unlike the picture and string windows, an element passed in goes through
        /// ProjectClass.DeepCopy before being stored here, rather than being assigned directly.
        /// </summary>
        public FloatButtonElementData SourceData;

        public AddVarBarWindow()
        {
            InitializeComponent();
            this.SourceData = new FloatButtonElementData(FloatButtonElementData.controlType.varBar_type);
            // InitControl reads SourceData, so it must run after SourceData is assigned, as both
            // constructors do.
            this.InitControl();
        }

        public AddVarBarWindow(FloatButtonElementData item)
        {
            InitializeComponent();
            if (item != null)
            {
                //初始化值
                this.SourceData = (FloatButtonElementData)ProjectClass.DeepCopy(item);
            }
            else
            {
                //初始化当前的选项
                this.SourceData = new FloatButtonElementData(FloatButtonElementData.controlType.varBar_type);
            }
            this.InitControl();
        }
        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitControl()
        {
            //图片
            this.BackImageTextBtn.returns = new string[] { string.IsNullOrEmpty(this.SourceData.Image) ? "" : "Graphics\\Other\\" + this.SourceData.Image, "" };
            // Image and FontColor hold names under Graphics\Other. For Image "bar.png", returns[0]
            // becomes "Graphics\Other\bar.png" and the button text "Other\bar.png". An empty name
            // gives an empty returns[0], which the confirm check rejects.
            this.BackImageTextBtn.SetText("Other\\" + this.SourceData.Image, true);
            //滚动条
            this.ScrollImageTextBtn.returns = new string[] { string.IsNullOrEmpty(this.SourceData.FontColor) ? "" : "Graphics\\Other\\" + this.SourceData.FontColor, "" };
            this.ScrollImageTextBtn.SetText("Other\\" + this.SourceData.FontColor, true);
            //最大值
            this.MaxTextBtn.SetText(this.SourceData.StrIndex);
            //范围值
            this.RelativeTextBtn.SetText(this.SourceData.VarIndex);
            //坐标
            this.XUpDown.Value = this.SourceData.X;
            this.YUpDown.Value = this.SourceData.Y;
        }

        #region 按钮事件
        /// <summary>
        /// 确定按钮
        /// </summary>
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both image buttons need a non-empty returns[0]; otherwise a message is shown and the
            // window stays open with SourceData unchanged.
            if (string.IsNullOrEmpty( this.BackImageTextBtn.returns[0] ) == true ||string.IsNullOrEmpty(this.ScrollImageTextBtn.returns[0])==true )
            {
                MELSAREL.MessageBox.MessageBoxEx msg = new MELSAREL.MessageBox.MessageBoxEx(LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("CUSTOMUI_SHEZHISHUZHITIAOHUOGUNDONGTU"), MELSAREL.MessageBox.MELSARELMessageBoxIcon.Information, MELSAREL.MessageBox.MELSARELMessageBoxButtons.OK);
                msg.ShowDialog();
                return;
            }
            //更改数据
            //图片
            this.SourceData.Image = FileClass.GetSubFileName( this.BackImageTextBtn.returns[0], GlobalTempVar.ProjectPath);
            //滚动条
            this.SourceData.FontColor = FileClass.GetSubFileName( this.ScrollImageTextBtn.returns[0], GlobalTempVar.ProjectPath);
            //最大值
            this.SourceData.StrIndex = Convert.ToInt32( this.MaxTextBtn.returns[0]);
            //范围值
            this.SourceData.VarIndex = Convert.ToInt32( this.RelativeTextBtn.returns[0]);
            //坐标
            this.SourceData.X =(int)this.XUpDown.Value ;
            // The coordinates are cast to int, dropping any fraction.
            this.SourceData.Y =(int)this.YUpDown.Value ;
            // A true result closes the dialog; the caller then reads SourceData.
            this.DialogResult = true;
        }
        /// <summary>
        /// 取消按钮
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // This window writes only to the object stored in SourceData, never to the item passed
            // in.
            this.DialogResult = false;
        }

        #endregion

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the title is set here; the controls were already filled by InitControl in the
            // constructor.
            this.LblTitle = LangClass.GetResourceByKey("FLOAT_VARBARELEMENT");
        }
    }
}
