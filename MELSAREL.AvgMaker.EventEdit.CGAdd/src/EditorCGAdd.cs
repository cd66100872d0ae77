/*
 * Puts a CG-add editor into the event editing UI as two EditButtons, a normal one and an easy-mode
 * one, each opening an EditCGAddWindow as a modal dialog. Init must run first: it stores the
 * finish callback and texts and builds the buttons. The EventList setter then marks the easy
 * button by whether the list holds an EventCGAdd. When a dialog closes with OK, the returned event
 * becomes EditingEvent, and with Clear IsRemoveEvent turns true. In both cases SetButtonText gets
 * the OK state and the callback runs, while a plain cancel changes nothing.
 */
namespace MELSAREL.AvgMaker.EventEdit.CGAdd
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using MELSAREL.AvgMaker.DataStructure;
    using MELSAREL.AvgMaker.DataStructure.EventClass;
    using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
    using MELSAREL.MessageBox;
    using BrineLin;

    [Info("MELSAREL.AvgMaker.EventEdit.CGAdd", InfoAttribute.ModeType.Both, 2, 1, 1, 3, 1, 1)]
    internal class EditorCGAdd : EditorBase
    {
        /// <summary>
        /// Static and cleared after the first Init. An Init builds the easy-mode button when this
        /// is set or the instance has none yet.
        /// </summary>
        public static bool InitCount = true;
        /// <summary>
        /// Reset to false each time a dialog closes and set only when it was closed with Clear;
        /// exposed as IsRemoveEvent.
        /// </summary>
        public bool _isRemove;
        private EditButton _displayControl;
        private EditButton _displayEasyControl;
        /// <summary>
        /// The event reported as EditingEvent: the dialog's returned event after OK, or, from the
        /// easy button, after Clear too.
        /// </summary>
        private EventBase _mainevent;
        /// <summary>
        /// Passed to each new dialog's constructor, which reuses the list's first EventCGAdd
        /// outside hard mode.
        /// </summary>
        private List<EventBase> _eventList;
        private EndEditCallback _afterEditCallBack;
        /// <summary>
        /// Replaced by a fresh window on every click, so each dialog starts from the current event
        /// list and texts.
        /// </summary>
        private EditCGAddWindow _ecaw;
        /// <summary>
        /// Handed to each dialog's SetText; entry 0 also labels both buttons in Init.
        /// </summary>
        private string[] _uiShowText;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init(EndEditCallback _callBack, string[] _uitext = null)
        {
            this._afterEditCallBack = _callBack;
            this._uiShowText = _uitext;
            this._displayControl = new EditButton();
            this._ecaw = new EditCGAddWindow();
            if (_uitext != null)
            {
                this._displayControl.MainButton.Content = _uitext[0];
            }
            this._displayControl.Click += new RoutedEventHandler(this._displayControl_Click);
            if (InitCount || this._displayEasyControl == null)
            {
                this._displayEasyControl = new EditButton();
                if (_uitext != null)
                {
                    this._displayEasyControl.MainButton.Content = _uitext[0];
                }
                this._displayEasyControl.Click += new RoutedEventHandler(this._displayEasyControl_Click);
            }
            InitCount = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetEditTextEvent()
        {
            // List<T>.Find returns null when no event has the CG_ADD code, and a null or empty
            // list also leaves _mainevent null.
            if ((this.EventList != null) && (this.EventList.Count > 0))
            {
                EventBase base2 = this.EventList.Find(t => t.Code == EventID.CG_ADD);
                this._mainevent = base2;
            }
            else
            {
                this._mainevent = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _displayControl_Click(object sender, RoutedEventArgs e)
        {
            this._ecaw = new EditCGAddWindow(this._eventList);
            if (this._uiShowText != null)
            {
                this._ecaw.SetText(this._uiShowText);
            }
            // The handler runs while ShowDialog is still blocking, before the log line below. A
            // cancel that is not a Clear returns early, so the button text and callback are left
            // alone. OK keeps the returned event, and Clear only flags removal.
            this._ecaw.Closing += delegate (object s, CancelEventArgs o) {
                try
                {
                    this._isRemove = false;
                    if (this._ecaw.IsOK())
                    {
                        this._mainevent = this._ecaw.ReturnEvent;
                    }
                    else
                    {
                        if (!this._ecaw.isClear)
                        {
                            return;
                        }
                        this._isRemove = true;
                    }
                    // sender is the clicked MainButton, which EditButton passes through as the
                    // sender, so the cast holds.
                    this.SetButtonText((Button)sender, this._ecaw.IsOK());
                    this._afterEditCallBack();
                }
                catch (Exception exception)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(396)), LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(446)), exception.StackTrace, 1, 3);
                }
            };
            this._ecaw.ShowDialog();
            Button button = sender as Button;
            // Logged after the dialog closes, whatever the outcome.
            LogClass.AddLog(LogClass.OperationType.SetEvent, btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(374), button.Content.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _displayEasyControl_Click(object sender, RoutedEventArgs e)
        {
            this._ecaw = new EditCGAddWindow(this._eventList);
            if (this._uiShowText != null)
            {
                this._ecaw.SetText(this._uiShowText);
            }
            // Unlike the normal button, this seeds the dialog with a clone of the list's CG_ADD
            // event; when none exists, SetEvent ignores the null and the constructor's choice
            // stays.
            this.GetEditTextEvent();
            this._ecaw.SetEvent(this._mainevent);
            this._ecaw.Closing += delegate (object s, CancelEventArgs o) {
                try
                {
                    this._isRemove = false;
                    if (this._ecaw.IsOK())
                    {
                        this._mainevent = this._ecaw.ReturnEvent;
                    }
                    else
                    {
                        if (!this._ecaw.isClear)
                        {
                            return;
                        }
                        this._isRemove = true;
                        // Unlike the normal button's Clear path, this also takes the dialog's
                        // returned event as EditingEvent.
                        this._mainevent = this._ecaw.ReturnEvent;
                    }
                    this.SetButtonText((Button)sender, this._ecaw.IsOK());
                    this._afterEditCallBack();
                }
                catch (Exception exception)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(396)), LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(446)), exception.StackTrace, 1, 3);
                }
            };
            this._ecaw.ShowDialog();
            Button button = sender as Button;
            LogClass.AddLog(LogClass.OperationType.SetEvent, btFy13pd5uf4WC4h18.StringLookup.ol99ukmDA(374), button.Content.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetButtonText(Button btn, bool isHas)
        {
            base.SetButtonText(btn, isHas);
        }

        public override UserControl DisplayControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._displayControl;
            }
        }

        public override UserControl DisplayEasyExtraControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._displayEasyControl;
            }
        }

        public override EventBase EditingEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mainevent;
            }
        }

        public override List<EventBase> EventList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._eventList;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Requires a non-null list and Init already run, since the loop walks the list and
                // writes to _displayEasyControl. Any EventCGAdd in the list sets the easy button's
                // text state to true; otherwise it is set to false.
                this._eventList = value;
                foreach (EventBase base2 in this._eventList)
                {
                    if (base2 is EventCGAdd)
                    {
                        this.SetButtonText(this._displayEasyControl.MainButton, true);
                        return;
                    }
                }
                this.SetButtonText(this._displayEasyControl.MainButton, false);
            }
        }

        public override bool IsRemoveEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isRemove;
            }
        }
    }
}
