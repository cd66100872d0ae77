using MELSAREL.AvgMaker.CommonUI.PicControl;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace AvgMaker_Editor_WPF.Temp
{
    /// <summary>
    /// TempTest.xaml 的交互逻辑
    /// </summary>
    public partial class TempTest : Window
    {
        public TempTest()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button bgView = new Button();
            SaveExcel();
        }
        string filePath = @"D:\MyWork\AvgMaker_WPF\";

        /// <summary>
        /// Reads every file one directory level below filePath; files directly in filePath and
        /// deeper levels are not read, and the contents are discarded.
        /// </summary>
        private void SaveExcel()
        {
            System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(filePath);
            foreach (System.IO.DirectoryInfo directory in directoryInfo.GetDirectories())
            {
                foreach (System.IO.FileInfo file in directory.GetFiles())
                {
                    ReadFile(file.FullName);

                }
            }
        }
        /// <summary>
        /// Returns the whole file decoded as UTF-8, or an empty string on any failure, so a missing
        /// file and an empty file look the same to the caller.
        /// </summary>
        public static string ReadFile(string Path)
        {
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(Path, Encoding.GetEncoding("utf-8"));
                string content = sr.ReadToEnd().ToString();
                sr.Close();
                return content;
            }
            catch (Exception e)
            {
                return "";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Oafs\\动态立绘1.oaf2";
        }

        private void GifControl_UpdateMainSenceByFrame(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starts a move drag carrying a FramePicNew on every mouse move over the image, so a drop
        /// target can take it as a frame picture.
        /// </summary>
        private void image_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            DataObject data = new DataObject(new MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.FramePicNew("动态立绘1\\Hint.png",
                -1, 0, 0, 0, 0, 100, 100, 255, 0, 0, "0", "", ""));
            DragDrop.DoDragDrop(image, data, DragDropEffects.Move);
        }

        /// <summary>
        /// Tag flips between "1" and "0"; a null or any other Tag counts as not "1" and becomes
        /// "1".
        /// </summary>
        private void btnLeftIsFold_Click(object sender, RoutedEventArgs e)
        {
            Button thisButton = sender as Button;

            string template = thisButton.Tag?.ToString() ?? "";
            if (template == "1")
            {
                thisButton.Tag = "0";
            }
            else
            {
                thisButton.Tag = "1";
            }
        }

        private void btnBottomIsFold_Click(object sender, RoutedEventArgs e)
        {
            Button thisButton = sender as Button;

            string template = thisButton.Tag?.ToString() ?? "";
            if (template == "1")
            {
                thisButton.Tag = "0";
            }
            else
            {
                thisButton.Tag = "1";
            }
        }
    }

}
