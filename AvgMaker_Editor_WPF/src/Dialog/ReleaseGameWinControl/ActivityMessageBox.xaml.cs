/*
 * A modal message box that shows a text. The text is the application resource stored under the
 * given key or, when no such key exists, the string itself. Its close button sets DialogResult to
 * true, which ends ShowDialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    /// <summary>
    /// ActivityMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityMessageBox : Window
    {
        private string m_Message;

        public string Message
        {
            get { return m_Message; }
            set
            {
                m_Message = value;
                // Text with no matching resource key, such as a server error string built by the
                // caller, is shown unchanged.
                if (Application.Current.Resources.Contains(value))
                {
                    tbMessage.Text = Application.Current.Resources[value].ToString();
                }else
                {
                    tbMessage.Text = value;
                }
            }
        }

        public ActivityMessageBox()
        {
            InitializeComponent();
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
