using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MELSAREL.AvgMaker.CommonUI.TextButtonDialog
{
    /// <summary>
    /// Lets the user pick one entry of a list of names (the project's buttons, variables, strings,
    /// scenes or the installed fonts). SelectedIndex is the picked position, or -1.
    /// </summary>
    internal class SelectListWindow : Window
    {
        private readonly ListBox listBox;

        public int SelectedIndex = -1;

        public SelectListWindow(string title, IList<string> names, int currentIndex)
        {
            this.Title = title;
            this.Width = 320;
            this.Height = 420;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Owner = Application.Current != null && Application.Current.MainWindow != this ? Application.Current.MainWindow : null;

            this.listBox = new ListBox { ItemsSource = names, Margin = new Thickness(8) };
            if (currentIndex >= 0 && currentIndex < names.Count)
            {
                this.listBox.SelectedIndex = currentIndex;
                this.listBox.ScrollIntoView(names[currentIndex]);
            }
            this.listBox.MouseDoubleClick += (sender, e) => this.Accept();

            Button ok = new Button { Content = "确定", Width = 75, IsDefault = true, Margin = new Thickness(0, 0, 8, 0) };
            ok.Click += (sender, e) => this.Accept();
            Button cancel = new Button { Content = "取消", Width = 75, IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8, 0, 8, 8) };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(this.listBox);
            this.Content = panel;
        }

        private void Accept()
        {
            if (this.listBox.SelectedIndex < 0)
            {
                return;
            }
            this.SelectedIndex = this.listBox.SelectedIndex;
            this.DialogResult = true;
        }
    }
}
