/*
 * A text notice that hides itself three seconds after it is shown. Setting ToastContent stores the
 * text and copies it into the tbContent text block. ShowToast makes the control visible and starts
 * one DispatcherTimer, which is created on first use and reused after that. The timer's tick hides
 * the control and stops the timer, so each show gets a single three-second display.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    /// <summary>
    /// ActivityToast.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityToast : UserControl
    {
        private string m_ToastContent;
        private DispatcherTimer m_DispatcherTimer;

        public string ToastContent
        {
            get => m_ToastContent;
            set
            {
                m_ToastContent = value;
                tbContent.Text = value;
            }
        }
        public ActivityToast()
        {
            InitializeComponent();
            // The control starts hidden so that it only appears once ShowToast is called.
            Visibility = Visibility.Hidden;
        }

        //显示
        public void ShowToast()
        {
            // A call made while the toast is already visible returns early without restarting the
            // timer, so repeated calls do not extend the three seconds.
            if (Visibility == Visibility.Visible)
            {
                return;
            }

            Visibility = Visibility.Visible;

            if (m_DispatcherTimer == null)
            {
                m_DispatcherTimer = new DispatcherTimer();
                m_DispatcherTimer.Interval = new System.TimeSpan(0, 0, 3);
                m_DispatcherTimer.Tick += M_DispatcherTimer_Tick;
                m_DispatcherTimer.Start();
            }
            else
            {
                m_DispatcherTimer.Start();
            }
        }

        private void M_DispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            Visibility = Visibility.Hidden;
            // Stopping here makes the timer fire only once per show, and the next ShowToast call
            // starts it again.
            m_DispatcherTimer.Stop();
        }
    }
}
