/*
 * A two-choice on/off user control that binds to itself and reports which radio button the user
 * checked. IsOn and IsOff raise PropertyChanged when assigned through their setters. The two
 * Checked handlers write the backing fields directly and then pass the radio button's event on to
 * CheckEvent subscribers.
 */
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using System.ComponentModel;


namespace MELSAREL.AvgMaker.EventEdit.AirBubbleEffect.CustomerControls
{
    /// <summary>
    /// Interaction logic for CheckControl.xaml
    /// </summary>
    public partial class CheckControl : UserControl, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name when at least one handler is attached, and
        /// does nothing otherwise.
        /// </summary>
        public void PropertyChangedNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private bool isOn = false;

        public bool IsOn
        {
            get { return isOn; }
            set { isOn = value; PropertyChangedNotify("IsOn"); }
        }

        private bool isOff = false;
        public bool IsOff
        {
            get { return isOff; }
            set { isOff = value; PropertyChangedNotify("IsOff");}
        }

        public event RoutedEventHandler CheckEvent;

        public CheckControl()
        {
            InitializeComponent();
            // With the control as its own DataContext, bindings that name no source resolve
            // against IsOn and IsOff.
            this.DataContext = this;
        }

        private void rbOn_Checked(object sender, RoutedEventArgs e)
        {
            // Checks raised before the control has loaded are dropped, so they neither change the
            // fields nor reach CheckEvent.
            if (!this.IsLoaded)
            {
                return;
            }
            // The fields are set directly, so no PropertyChanged is raised for a change made by
            // the user.
            isOn = true;
            isOff = false;
            if (CheckEvent != null)
            {
                // The radio button is passed on as sender, so subscribers can tell which choice
                // was made from its content.
                CheckEvent(sender, e);
            }
        }

        private void rbOff_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }
            isOn = false;
            isOff = true;
            if (CheckEvent != null)
            {
                CheckEvent(sender, e);
            }
        }

        public void SetCheckText(string[] textArr)
        {
            if (textArr != null)
            {
                // Only index 4 is read, as the group box caption, so a non-null array needs at
                // least five entries.
                this.gropboxOperate.Content = textArr[4]; ;
            }
        }
    }
}
