/*
 * Shows a message in a popup anchored to a target element and closes it again after a delay. The
 * Show overloads set the popup's placement target and the MessageTip property, then the
 * parameterless Show opens the popup and restarts one shared timer. When the timer elapses, its
 * callback hides the popup on the UI thread. Clicking the control also hides it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// UIMessageTipControl.xaml 的交互逻辑
    /// </summary>
    public partial class UIMessageTipControl : UserControl
    {
        /// <summary>
        /// Registered under the name "MessageTip", so bindings and styles must use that name rather
        /// than the field's name.
        /// </summary>
        public static readonly DependencyProperty MessageProperty
           = DependencyProperty.Register("MessageTip", typeof(string),
               typeof(UIMessageTipControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty UIControlProperty
           = DependencyProperty.Register("UIControl", typeof(UIElement),
               typeof(UIMessageTipControl), new PropertyMetadata());

        public static readonly DependencyProperty PlacementProperty
          = DependencyProperty.Register("Placement", typeof(PlacementMode),
              typeof(UIMessageTipControl), new PropertyMetadata(PlacementMode.Bottom));

        private System.Timers.Timer tim;

        private UIElement currentUI;

        public UIMessageTipControl()
        {
            InitializeComponent();
        }

        public string MessageTip
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public UIElement UIControl
        {
            get { return (UIElement)GetValue(UIControlProperty); }
            set { SetValue(UIControlProperty, value); }
        }

        public PlacementMode Placement
        {
            get
            {
                return (PlacementMode)GetValue(PlacementProperty);
            }
            set
            {
                SetValue(PlacementProperty, value);
            }
        }

        /// <summary>
        /// Stops and disposes any existing timer before creating a new one, so only one countdown
        /// runs and each call restarts the delay. The timeout is in milliseconds.
        /// </summary>
        private void TimerOut(int timeout)
        {
            if (tim != null)
            {
                tim.Stop();
                tim.Dispose();
                tim = null;
            }
            tim = new System.Timers.Timer(timeout);
            tim.Elapsed += new System.Timers.ElapsedEventHandler(
                delegate (object sender, System.Timers.ElapsedEventArgs e)
                {
                    // Elapsed runs on a thread-pool thread, so Hide is sent through the Dispatcher
                    // to touch the popup. Stopping the timer afterwards makes it fire only once
                    // instead of repeating.
                    var tt = sender as System.Timers.Timer;
                    if (tt != null)
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            this.Hide();
                        }));
                        tt.Stop();
                    }
                });
            tim.Enabled = true;
            tim.Start();
        }

        public void Show(string message)
        {
            this.MessageTip = message;
            this.Show();
        }

        public void Show(UIElement ctrl)
        {
            this.popup.PlacementTarget = ctrl;
            this.Show();
        }

        public void Show(UIElement ctrl, string message)
        {
            // When switching to a different target, the open tip is closed and its countdown
            // stopped before retargeting. With the same target, only the text is updated.
            if (currentUI != null && currentUI != ctrl)
            {
                Hide();
                if (tim != null)
                {
                    tim.Stop();
                }
            }
            currentUI = ctrl;
            this.popup.PlacementTarget = ctrl;
            this.MessageTip = message;
            this.Show();
        }

        public void Show(UIElement ctrl, string message, int timeout)
        {
            this.popup.PlacementTarget = ctrl;
            this.MessageTip = message;
            // Show starts a 12000 ms timer, which TimerOut then replaces. With a timeout of 3000,
            // the tip closes after 3 seconds.
            this.Show();
            TimerOut(timeout);
        }

        public void Show()
        {
            popup.IsOpen = true;
            // The default lifetime is 12000 ms, which is 12 seconds.
            TimerOut(12000);
        }

        public void Hide()
        {
            // Hiding a popup that is already closed does nothing.
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Hide();
        }
    }
}
