using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace MELSAREL.MessageBox
{
    /// <summary>
    /// The editor's message box: the window title, a caption line, the message, an icon and up to
    /// three buttons. After ShowDialog, IsOk / IsNO / IsOtherCancel tell which button closed it (all
    /// false when it was closed from the title bar), and DialogResult is true only for OK / Yes.
    /// The three texts replace the captions of the OK/Yes, No and Cancel buttons when they are not
    /// empty. The three bool arguments are part of the call shapes; every caller passes false and
    /// the box does not use them.
    /// </summary>
    public class MessageBoxEx : Window
    {
        public bool IsOk;
        public bool IsNO;
        public bool IsOtherCancel;

        public MessageBoxEx(string title, string caption, string message)
            : this(title, caption, message, (int)MELSARELMessageBoxIcon.Information, (int)MELSARELMessageBoxButtons.OK)
        {
        }

        public MessageBoxEx(string title, string caption, string message, MELSARELMessageBoxButtons buttons)
            : this(title, caption, message, (int)MELSARELMessageBoxIcon.Information, (int)buttons)
        {
        }

        public MessageBoxEx(string title, string caption, string message, MELSARELMessageBoxIcon icon, MELSARELMessageBoxButtons buttons,
            bool flag = false, string okText = "", string noText = "", string cancelText = "", bool flag2 = false, bool flag3 = false)
            : this(title, caption, message, (int)icon, (int)buttons, flag, okText, noText, cancelText, flag2, flag3)
        {
        }

        public MessageBoxEx(string title, string caption, string message, MELSARELMessageBoxButtons buttons, MELSARELMessageBoxIcon icon,
            bool flag = false, string okText = "", string noText = "", string cancelText = "", bool flag2 = false, bool flag3 = false)
            : this(title, caption, message, (int)icon, (int)buttons, flag, okText, noText, cancelText, flag2, flag3)
        {
        }

        public MessageBoxEx(string title, string caption, string message, int icon, int buttons,
            bool flag = false, string okText = "", string noText = "", string cancelText = "", bool flag2 = false, bool flag3 = false)
        {
            this.Title = title;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.MinWidth = 280;

            DockPanel panel = new DockPanel { Margin = new Thickness(12) };
            StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            panel.Children.Add(buttonPanel);

            BitmapSource iconImage = GetIconImage((MELSARELMessageBoxIcon)icon);
            if (iconImage != null)
            {
                System.Windows.Controls.Image image = new System.Windows.Controls.Image { Source = iconImage, Width = 32, Height = 32, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 0, 12, 0) };
                DockPanel.SetDock(image, Dock.Left);
                panel.Children.Add(image);
            }
            StackPanel textPanel = new StackPanel();
            if (!string.IsNullOrEmpty(caption))
            {
                textPanel.Children.Add(new TextBlock { Text = caption, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 6) });
            }
            textPanel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 });
            panel.Children.Add(textPanel);

            switch ((MELSARELMessageBoxButtons)buttons)
            {
                case MELSARELMessageBoxButtons.None:
                    break;
                case MELSARELMessageBoxButtons.OK:
                    AddButton(buttonPanel, okText, "确定", 1, true, true);
                    break;
                case MELSARELMessageBoxButtons.YesNo:
                    AddButton(buttonPanel, okText, "是", 1, true, false);
                    AddButton(buttonPanel, noText, "否", 2, false, true);
                    break;
                case MELSARELMessageBoxButtons.YesNoCancel:
                    AddButton(buttonPanel, okText, "是", 1, true, false);
                    AddButton(buttonPanel, noText, "否", 2, false, false);
                    AddButton(buttonPanel, cancelText, "取消", 3, false, true);
                    break;
                default:
                    AddButton(buttonPanel, okText, "确定", 1, true, false);
                    AddButton(buttonPanel, cancelText, "取消", 2, false, true);
                    break;
            }
            this.Content = panel;
        }

        /// <summary>
        /// result 1 is OK/Yes, 2 is No (or Cancel in a two-button box), 3 is the Cancel of a
        /// three-button box.
        /// </summary>
        private void AddButton(StackPanel buttonPanel, string text, string defaultText, int result, bool isDefault, bool isCancel)
        {
            Button button = new Button
            {
                Content = string.IsNullOrEmpty(text) ? defaultText : text,
                MinWidth = 75,
                Margin = new Thickness(8, 0, 0, 0),
                IsDefault = isDefault,
                IsCancel = isCancel
            };
            button.Click += (sender, e) =>
            {
                this.IsOk = result == 1;
                this.IsNO = result == 2;
                this.IsOtherCancel = result == 3;
                this.DialogResult = this.IsOk;
            };
            buttonPanel.Children.Add(button);
        }

        private static BitmapSource GetIconImage(MELSARELMessageBoxIcon icon)
        {
            Icon systemIcon;
            switch (icon)
            {
                case MELSARELMessageBoxIcon.Warning:
                    systemIcon = SystemIcons.Warning;
                    break;
                case MELSARELMessageBoxIcon.Information:
                    systemIcon = SystemIcons.Information;
                    break;
                case MELSARELMessageBoxIcon.Error:
                    systemIcon = SystemIcons.Error;
                    break;
                case MELSARELMessageBoxIcon.Question:
                    systemIcon = SystemIcons.Question;
                    break;
                default:
                    return null;
            }
            return Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
