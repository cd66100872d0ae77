/*
 * Edits one picture entry of a custom UI screen in a modal dialog. The image comes either from a
 * file path or from a string index, and the position either from literal numbers or from
 * variables. Either constructor fills SourceData with a new picture item or a deep copy of the
 * given one, and InitControl loads it into the paired inputs. Once the window is loaded, the radio
 * handlers enable the input matching each choice. The confirm button checks for a chosen image,
 * writes the values back into SourceData and closes with a true result for the caller to read.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.AvgMaker.DataStructure.CydeZa.ImageClass;
using MELSAREL.MessageBox;
using System;
using System.Windows;
using System.Windows.Controls;
using RENVALOR;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// AddPictureWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddPictureWindow
    {
        public CustomUIItem SourceData;



        /// <summary>
        /// 添加图片组件窗口构造函数
        /// </summary>
        public AddPictureWindow()
        {
            InitializeComponent();
            SourceData = new CustomUIItem(CustomUIItem.controlType.Picture);
            InitControl();
        }
        /// <summary>
        /// 修改图片组件构造函数
        /// </summary>
        /// <param name="item"></param>
        public AddPictureWindow(CustomUIItem item)
        {
            InitializeComponent();
            // A deep copy keeps the caller's item unchanged if the dialog is cancelled.
            SourceData = (CustomUIItem)ProjectClass.DeepCopy(item);
            InitControl();
        }


        /// <summary>
        /// The enabled state of the two image inputs is set directly here because their radio
        /// handlers return until the window is loaded.
        /// </summary>
        private void InitControl()
        {
            //默认资源
            PathAsImageRadioBtn.IsChecked = !SourceData.IsUserString;
            StrAsImageRadioBtn.IsChecked = SourceData.IsUserString;
            PathAsImageTextButton.IsEnabled = !SourceData.IsUserString;
            StrAsImageTextButton.IsEnabled = SourceData.IsUserString;
            if (SourceData.IsUserString == true)
            {
                StrAsImageTextButton.SetText(SourceData.StringIndex);
                // In string mode the path button's returns hold the localized none text, so its
                // first entry is not empty.
                PathAsImageTextButton.returns = new string[] { LangClass.GetResourceByKey("COMMON_NONE"), "" };
                PathAsImageTextButton.SetText(LangClass.GetResourceByKey("COMMON_NONE"));
            }
            else
            {
                // In path mode returns gets ImagePath1 prefixed with Graphics\Other\ while the
                // caption shows it under Other\; an empty ImagePath1 leaves returns[0] empty, so
                // confirming in path mode prompts for an image.
                PathAsImageTextButton.returns = new string[] { string.IsNullOrEmpty(SourceData.ImagePath1) ? "" : "Graphics\\Other\\" + SourceData.ImagePath1, "" };
                PathAsImageTextButton.SetText("Other\\" + SourceData.ImagePath1, true);
                StrAsImageTextButton.SetText(0);
            }

            //位置
            UseVarLocRadioBtn.IsChecked = SourceData.IsUserVar;
            UseLocRadioBtn.IsChecked = !SourceData.IsUserVar;

            if (SourceData.IsUserVar == true)
            {
                XUpDown.Value = 0;
                YUpDown.Value = 0;

                XTextBtn.SetText(SourceData.X);
                YTextBtn.SetText(SourceData.Y);
            }
            else
            {
                XUpDown.Value = SourceData.X;
                YUpDown.Value = SourceData.Y;
                XTextBtn.SetText(0);
                YTextBtn.SetText(0);
            }
        }



        /// <summary>
        /// Each image radio handler enables only its own input from that radio's state; the
        /// position handlers below do the same for their pair.
        /// </summary>
        private void PathAsImageRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            PathAsImageTextButton.IsEnabled = (bool)PathAsImageRadioBtn.IsChecked;

        }

        private void PathAsImageRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            PathAsImageTextButton.IsEnabled = (bool)PathAsImageRadioBtn.IsChecked;
        }

        private void StrAsImageRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            StrAsImageTextButton.IsEnabled = (bool)StrAsImageRadioBtn.IsChecked;

        }

        private void StrAsImageRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            StrAsImageTextButton.IsEnabled = (bool)StrAsImageRadioBtn.IsChecked;
        }

        private void UseVarLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            XTextBtn.IsEnabled = YTextBtn.IsEnabled = (bool)UseVarLocRadioBtn.IsChecked;
        }

        private void UseVarLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            XTextBtn.IsEnabled = YTextBtn.IsEnabled = (bool)UseVarLocRadioBtn.IsChecked;
        }

        private void UseLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            XUpDown.IsEnabled = YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
        }

        private void UseLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            XUpDown.IsEnabled = YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
        }

        /// <summary>
        /// In path mode the dialog stays open with a prompt while either button's first returns
        /// entry is empty; in string mode this check never blocks confirming.
        /// </summary>
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            //如果任一资源为空
            if (string.IsNullOrEmpty(PathAsImageTextButton.returns[0]) == true || string.IsNullOrEmpty(StrAsImageTextButton.returns[0]))
            {
                if (PathAsImageRadioBtn.IsChecked == true)
                {
                    MessageBoxEx box = new MessageBoxEx(LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("APP_ZHIDINGTUPIAN"), MELSARELMessageBoxButtons.OK);
                    box.ShowDialog();
                    return;
                }

            }

            //资源
            SourceData.IsUserString = (bool)StrAsImageRadioBtn.IsChecked;
            // Only the chosen image source keeps a value: string mode clears ImagePath1, while
            // path mode resets StringIndex to 0 and passes the path, with null turned into an
            // empty string, to FileClass.GetSubFileName together with the project path.
            if (SourceData.IsUserString == true)
            {
                SourceData.StringIndex = Convert.ToInt32(StrAsImageTextButton.returns[0]);
                SourceData.ImagePath1 = "";
            }
            else
            {

                SourceData.ImagePath1 = FileClass.GetSubFileName(PathAsImageTextButton.returns[0] ?? "", GlobalObject.GlobalTempVar.ProjectPath);
                SourceData.StringIndex = 0;
            }



            //位置
            SourceData.IsUserVar = !(bool)UseLocRadioBtn.IsChecked;
            // Position comes from the up-downs when the literal radio is checked and otherwise
            // from the variable buttons, whose first returns entry is parsed with Convert.ToInt32.
            SourceData.X = (SourceData.IsUserVar == false) ? (int)XUpDown.Value : Convert.ToInt32(XTextBtn.returns[0]);
            SourceData.Y = (SourceData.IsUserVar == false) ? (int)YUpDown.Value : Convert.ToInt32(YTextBtn.returns[0]);

            // Setting DialogResult closes the window and requires it to have been opened with
            // ShowDialog.
            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the localized title is set on load.
            LblTitle = LangClass.GetResourceByKey("CUSTOMUI_PICTURECOMPONENT");
        }
    }
}
