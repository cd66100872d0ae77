using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MELSAREL.AvgMaker.CommonUI.LoadProgressBar
{
    /// <summary>
    /// Runs a list of work steps one after the other while showing the text of the running step
    /// and the progress; it closes when all have run. Cancel stops before the next step and sets
    /// IsCancel.
    /// </summary>
    public class LoadProgressWindow : Window
    {
        public bool IsCancel;

        private readonly List<Action> steps;
        private readonly List<string> texts;
        private readonly ProgressBar progressBar;
        private readonly TextBlock label;
        private int next;

        public LoadProgressWindow(List<Action> steps, List<string> texts)
        {
            this.steps = steps ?? new List<Action>();
            this.texts = texts ?? new List<string>();
            this.Title = "加载中";
            this.Width = 400;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            this.label = new TextBlock { Margin = new Thickness(0, 0, 0, 6) };
            this.progressBar = new ProgressBar { Height = 18, Maximum = Math.Max(1, this.steps.Count) };
            Button cancel = new Button { Content = "取消", Width = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0), IsCancel = true };
            cancel.Click += (sender, e) =>
            {
                this.IsCancel = true;
                this.Close();
            };
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(this.label);
            panel.Children.Add(this.progressBar);
            panel.Children.Add(cancel);
            this.Content = panel;
            this.Loaded += (sender, e) => this.RunNext();
        }

        /// <summary>
        /// Each step runs on the window's thread at background priority, so the window is
        /// redrawn between steps.
        /// </summary>
        private void RunNext()
        {
            if (this.IsCancel)
            {
                return;
            }
            if (this.next >= this.steps.Count)
            {
                this.Close();
                return;
            }
            this.label.Text = this.next < this.texts.Count ? this.texts[this.next] : "";
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (this.IsCancel)
                {
                    return;
                }
                this.steps[this.next]();
                this.next++;
                this.progressBar.Value = this.next;
                this.RunNext();
            }));
        }
    }
}
