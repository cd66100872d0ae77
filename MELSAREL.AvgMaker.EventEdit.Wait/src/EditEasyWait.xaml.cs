/*
 * An inline panel for editing a wait event's Time with a checkbox and a numeric box. Init picks
 * the event to edit, or creates one, and fills the box. After that, ValueChanged writes each new
 * box value back into that event. The isChanged flag lets programmatic resets of the box skip that
 * write-back. Callers turn the panel on or off with SetEventEasy and read the result from
 * ReturnEvent.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Wait
{
    public partial class EditEasyWait : UserControl
    {
        private EventBase returnEvent;
        private EventWait _wait;
        /// <summary>
        /// Stays true except during programmatic resets of the box to 10, so ValueChanged does not
        /// overwrite Time with the reset value.
        /// </summary>
        public bool isChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditEasyWait()
        {
            InitializeComponent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(EventBase _eventBase = null)
        {
            // With no event, a new wait with Time 10 is created. returnEvent starts as a clone of
            // it, so box edits reach returnEvent only once ValueChanged reassigns it to _wait.
            if (_eventBase == null)
            {
                this._wait = new EventWait();
                this._wait.Time = 10;
                this.returnEvent = (this._wait.Clone() as EventBase);
            }
            else
            {
                // A given event is edited in place and is also the returned event, so box changes
                // modify the caller's object.
                this._wait = (_eventBase as EventWait);
                this.returnEvent = _eventBase;
            }
            this.isChanged = true;
            // The display is capped at 9999. For example, a Time of 12000 shows as 9999.
            this.nudReturnValue.Value = (double)((this._wait.Time > 9999) ? 9999 : this._wait.Time);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void chbShowText_Checked(object sender, RoutedEventArgs e)
        {
            this.nudReturnValue.IsEnabled = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void chbShowText_Unchecked(object sender, RoutedEventArgs e)
        {
            // isChanged is cleared around the reset so nudReturnValue_ValueChanged returns early
            // and leaves _wait.Time as it was.
            this.isChanged = false;
            this.nudReturnValue.Value = 10.0;
            this.isChanged = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void nudReturnValue_ValueChanged(object sender, EventArgs e)
        {
            if (!this.isChanged)
            {
                return;
            }
            // The cast drops any fractional part of the box value.
            this._wait.Time = (int)this.nudReturnValue.Value;
            this.returnEvent = this._wait;
        }
        public EventBase ReturnEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.returnEvent;
            }
        }
        public bool CheckOrNot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.chbShowText.IsChecked.Value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEventEasy(EventWait tempEvent = null)
        {
            // A non-null event checks the box and loads that event. Null unchecks it and resets
            // only the display to 10, leaving _wait and returnEvent unchanged.
            if (tempEvent != null)
            {
                this.chbShowText.IsChecked = new bool?(true);
                this.Init(tempEvent);
                return;
            }
            this.chbShowText.IsChecked = new bool?(false);
            this.isChanged = false;
            this.nudReturnValue.Value = 10.0;
            this.isChanged = true;
        }
    }
}
