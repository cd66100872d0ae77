using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELSAREL.AvgMaker.CommonUI
{
    /// <summary>
    /// A search box: the text typed and a button; the button or Enter hands the text to search.
    /// </summary>
    public class TextSelectButton : UserControl
    {
        public delegate void Search(string text);

        public Search search;

        private readonly TextBox textBox;

        public TextSelectButton()
        {
            this.textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            this.textBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    this.search?.Invoke(this.textBox.Text);
                }
            };
            Button button = new Button { Content = "搜索", Padding = new Thickness(6, 0, 6, 0) };
            button.Click += (sender, e) => this.search?.Invoke(this.textBox.Text);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(button, Dock.Right);
            panel.Children.Add(button);
            panel.Children.Add(this.textBox);
            this.Content = panel;
        }

        public string InputText
        {
            get { return this.textBox.Text; }
        }
    }
}
