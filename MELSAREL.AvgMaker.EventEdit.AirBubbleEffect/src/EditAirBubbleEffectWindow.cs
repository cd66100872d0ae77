/*
 * A dialog that edits an EventBubble, switching between a compact "off" layout and a larger layout
 * that shows the parameter control. SetText must run before the window loads, because Loaded
 * copies LocalTitle into the title. SetEvent then stores two clones of the event: returnEvent is
 * handed to the parameter control for editing, and mainEditEvent sets the starting on/off state.
 * OK returns the edited returnEvent when "on" was chosen. When "off" was chosen, it returns
 * mainEditEvent marked as closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.AirBubbleEffect.CustomerControls;


namespace MELSAREL.AvgMaker.EventEdit.AirBubbleEffect
{
    /// <summary>
    /// Interaction logic for EditAirBubbleEffectWindow.xaml
    /// </summary>
    [Serializable]
    [EditorWindowAttribute("MELSAREL.AvgMaker.EventEdit.AirBubbleEffect", InfoAttribute.ModeType.Hard, EventID.AirBubbleEffect)]
    public partial class EditAirBubbleEffectWindow : EditorWindowBase, IEdit
    {
        public EditAirBubbleEffectWindow()
        {
            InitializeComponent();
        }

        public string LocalTitle;
        /// <summary>
        /// The last choice made through any check control, read by buttonOk_Click.
        /// </summary>
        bool isCheckOn = false;
        bool isCheckOff = false;

        /// <summary>
        /// Window sizes for the layout that shows the parameter panel (on) and for the compact
        /// layout (off).
        /// </summary>
        private const double wOn = 430;
        private const double hOn = 290;
        private const double wOff = 152;
        private const double hOff = 120;

        // The captions of CheckControl's on and off buttons, and the description of the event
        // that turns the effect off (the on event is described as "折叠背景").
        private const string x_CheckOn = "开";
        private const string x_CheckOff = "关";
        private const string x_OpenE = "展开背景";

        /// <summary>
        /// Indexes 1 to 3 are read here and 4 to 14 by the check and parameter controls, so a
        /// non-null array must have at least fifteen entries; index 0 is the host button's caption.
        /// </summary>
        public void SetText(string[] _uitext)
        {
            if (_uitext != null)
            {
                this.LocalTitle = _uitext[1];
                buttonOk.Content = _uitext[2];
                buttonCancel.Content = _uitext[3];
                controlCheck.SetCheckText(_uitext);
                controlParamSetting.SetParamsText(_uitext);
            }
        }

        public void SetEvent(EventBase _event)
        {
            if (_event == null)
            {
                // A null event is replaced by a new EventBubble, so the dialog always has an event
                // to edit.
                _event = new EventBubble();
            }
            this.InitEvent(_event.Clone());
        }

        EventBubble mainEditEvent;

        private void InitEvent(EventBase _event)
        {
            // Cleared here so that a window closed without OK reports no result.
            isOk = false;
            returnEvent = _event.Clone() as EventBubble;
            this.mainEditEvent = _event.Clone() as EventBubble;
            this.controlParamSetting.SetParamsEvent(returnEvent, this);
            base.Init(_event);
        }

        private void EditorWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            base.LblTitle = LocalTitle;

            // The handler is attached before the starting state is assigned below, so a check
            // caused by that assignment can reach it.
            controlCheck.CheckEvent += new RoutedEventHandler(controlCheck_CheckEvent);

            if (this.mainEditEvent.IsOpen)
            {
                controlCheck.IsOn = true;
            }
            else
            {
                controlCheck.IsOff = true;
            }
        }

        void controlCheck_CheckEvent(object sender, RoutedEventArgs e)
        {
            // The sender is matched by its displayed caption, so the radio buttons' content must
            // equal x_CheckOn or x_CheckOff for anything to happen.
            if (sender is RadioButton && (sender as RadioButton).Content.ToString() == x_CheckOn)
            {
                if ((sender as RadioButton).IsChecked == true)
                {
                    isCheckOn = true;
                    isCheckOff = false;
                    this.Width = wOn;
                    this.Height = hOn;

                    this.gridCheck.Visibility = System.Windows.Visibility.Collapsed;
                    this.controlParamSetting.Visibility = System.Windows.Visibility.Visible;

                    // The copy passed to the parameter panel takes the current state and shares
                    // this handler, so toggling it runs this method again. For example, choosing
                    // off there collapses the panel and shows gridCheck.
                    CheckControl check = new CheckControl();
                    check.IsOn = controlCheck.IsOn;
                    check.IsOff = controlCheck.IsOff;
                    check.CheckEvent += new RoutedEventHandler(controlCheck_CheckEvent);
                    this.controlParamSetting.SetCheckControl(check);

                    this.controlParamSetting.UpdateImage();
                }
            }
            else if (sender is RadioButton && (sender as RadioButton).Content.ToString() == x_CheckOff)
            {
                if ((sender as RadioButton).IsChecked == true)
                {
                    isCheckOn = false;
                    isCheckOff = true;
                    this.Width = wOff;
                    this.Height = hOff;
                    // The off choice may come from the copy in the parameter panel, so the main
                    // control is updated here through its property.
                    controlCheck.IsOff = true;

                    this.controlParamSetting.Visibility = System.Windows.Visibility.Collapsed;
                    this.gridCheck.Visibility = System.Windows.Visibility.Visible;
                }
            }
            // Centres horizontally on the primary screen and vertically in the work area. For
            // example, with a width of 1920, the on width of 430 gives a Left of (1920 − 430) / 2
            // = 745.
            Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            Top = (SystemParameters.WorkArea.Height - this.Height) / 2;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Only in the off case is the result replaced. The event is closed, given the x_OpenE
            // description, and returned instead of the clone edited by the parameter panel.
            if (isCheckOff == true)
            {
                mainEditEvent.IsOpen = false;
                mainEditEvent.Description = x_OpenE;
                returnEvent = mainEditEvent;
            }
            isOk = true;
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // A cancelled dialog keeps isOk false, so the caller ignores ReturnEvent.
            isOk = false;
            this.Close();
        }

    }
}
