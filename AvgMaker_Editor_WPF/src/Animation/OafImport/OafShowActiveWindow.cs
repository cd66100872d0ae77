using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;

namespace AvgMaker_Editor_WPF.Animation.OafImport
{
    /// <summary>
    /// The preview of the one-step import (OafImportStyleWindow): plays the imported action, lets the
    /// number of frames each picture shows be set again (SettingFrameDelegate; the importer then builds
    /// the frames again and calls ShowInitOaf), and takes the action's name (GreetingDelegateName, with
    /// which the importer hands the action to the maker).
    /// </summary>
    public class OafShowActiveWindow : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        public delegate void ActionNameHandler(string name);

        public delegate void SettingFrameHandler(int index);

        public event ActionNameHandler GreetingDelegateName;

        public event SettingFrameHandler SettingFrameDelegate;

        private const int FramesPerSecond = 60;

        private readonly Image preview = new Image { Width = 320, Height = 320, Stretch = System.Windows.Media.Stretch.Uniform };

        private readonly NumericUpDown nudFrame = new NumericUpDown { Width = 80, MinValue = 1, MaxValue = 360 };

        private readonly TextBox txbName = new TextBox { Width = 200 };

        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.0 / FramesPerSecond) };

        private List<BitmapImage> frames = new List<BitmapImage>();

        private int frameIndex;

        /// <summary>
        /// actions: the imported action; frames: the frames each picture shows; bindItem: the
        /// animation's canvas on the maker's stage (the pictures are previewed around their own
        /// origin, as the import places them); paths: the imported pictures.
        /// </summary>
        public OafShowActiveWindow(List<MELSARELAnimationFormatNew.ActionNew> actions, int frames, OAFBindItem bindItem, List<string> paths)
        {
            this.LblTitle = "编辑动态图片-预览（" + paths.Count + "张图片）";
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.nudFrame.Value = frames;
            this.txbName.Text = actions[0].ActionName;

            Button btnFrame = new Button { Content = "应用", Margin = new Thickness(4, 0, 0, 0) };
            btnFrame.Click += (sender, e) => this.SettingFrameDelegate?.Invoke((int)this.nudFrame.Value);
            Button btnOK = new Button { Content = "确定", Width = 80, Margin = new Thickness(0, 0, 8, 0) };
            btnOK.Click += (sender, e) =>
            {
                if (this.txbName.Text.Trim().Length == 0)
                {
                    return;
                }
                this.GreetingDelegateName?.Invoke(this.txbName.Text.Trim());
                this.Close();
            };
            Button btnCancel = new Button { Content = "取消", Width = 80 };
            btnCancel.Click += (sender, e) => this.Close();

            StackPanel framePanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 0) };
            framePanel.Children.Add(new TextBlock { Text = "每张图片帧数：", VerticalAlignment = VerticalAlignment.Center });
            framePanel.Children.Add(this.nudFrame);
            framePanel.Children.Add(btnFrame);
            StackPanel namePanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 0) };
            namePanel.Children.Add(new TextBlock { Text = "子动画名称：", VerticalAlignment = VerticalAlignment.Center });
            namePanel.Children.Add(this.txbName);
            StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            buttonPanel.Children.Add(btnOK);
            buttonPanel.Children.Add(btnCancel);
            StackPanel root = new StackPanel { Margin = new Thickness(10) };
            root.Children.Add(this.preview);
            root.Children.Add(framePanel);
            root.Children.Add(namePanel);
            root.Children.Add(buttonPanel);
            this.Content = root;

            this.timer.Tick += (sender, e) =>
            {
                this.frameIndex = (this.frameIndex + 1) % this.frames.Count;
                this.preview.Source = this.frames[this.frameIndex];
            };
            this.Closed += (sender, e) => this.timer.Stop();
            this.ShowInitOaf(actions, bindItem);
        }

        /// <summary>
        /// Plays the frames of the (first) action from the start: each frame drawn over the area all
        /// its pictures take.
        /// </summary>
        public void ShowInitOaf(List<MELSARELAnimationFormatNew.ActionNew> actions, OAFBindItem bindItem)
        {
            this.timer.Stop();
            List<MELSARELAnimationFormatNew.FrameNew> frameList = actions[0].Oaf2Frames.Where(f => f != null).ToList();
            List<MELSARELAnimationFormatNew.FramePicNew> pictures = frameList.SelectMany(f => f.Oaf2FramesPic).ToList();
            this.frames = new List<BitmapImage>();
            this.frameIndex = 0;
            if (pictures.Count > 0)
            {
                int left = pictures.Min(p => p.MaterialX);
                int top = pictures.Min(p => p.MaterialY);
                int width = pictures.Max(p => p.MaterialX + p.MaterialW) - left;
                int height = pictures.Max(p => p.MaterialY + p.MaterialH) - top;
                GifControl painter = new GifControl();
                OAFBindItem area = new OAFBindItem { ImageLocationX = left, ImageLocationY = top, Width = width, Height = height, PicShowZoomW = 100, PicShowZoomH = 100 };
                this.frames = frameList.Select(f => painter.GetPicError(f.Oaf2FramesPic, width, height, area)).ToList();
            }
            this.preview.Source = this.frames.Count > 0 ? this.frames[0] : null;
            if (this.frames.Count > 1)
            {
                this.timer.Start();
            }
        }
    }
}
