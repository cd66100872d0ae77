/*
 * Plugs wait editing into the event editor host through two controls: a button that opens
 * EditWaitWindow, and the EditEasyWait inline panel. Every edit path records its outcome in
 * _mainevent and _isRemove, then calls the host's callback. The host reads the outcome back
 * through EditingEvent and IsRemoveEvent. Init must run before EventList is assigned, because the
 * EventList setter uses the inline panel that Init creates.
 */
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using BrineLin;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using MELSAREL.MessageBox;

namespace MELSAREL.AvgMaker.EventEdit.Wait
{
    [Info("MELSAREL.AvgMaker.EventEdit.Wait", InfoAttribute.ModeType.Both, 2, 0, 0, 2, 0, 1)]
    internal class EditorWait : EditorBase
    {
        public override UserControl DisplayControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _displayControl;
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


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init(EditorBase.EndEditCallback _callBack, string[] _uitext = null)
        {
            // Every edit path calls this callback after it updates _mainevent.
            this._afterEditCallBack = _callBack;
            this._displayControl = new EditButton();
            this._eww = new EditWaitWindow();
            if (_uitext != null)
            {
                // _uitext[0] becomes both the button caption and the checkbox label. The whole
                // array is passed on to the dialog's SetText.
                this._displayControl.MainButton.Content = _uitext[0];
            }
            this._displayControl.Click += delegate (object sender, RoutedEventArgs e)
            {
                // A new window is built on each click, because a closed WPF window cannot be shown
                // again.
                this._eww = new EditWaitWindow();
                if (_uitext != null)
                {
                    this._eww.SetText(_uitext);
                }
                // This handler runs for both OK and Cancel. Either way the event is not marked for
                // removal, but only OK replaces _mainevent and notifies the host.
                this._eww.Closing += delegate (object o, CancelEventArgs args)
                {
                    try
                    {
                        this._isRemove = false;
                        if (!this._eww.IsOK())
                        {
                            return;
                        }
                        this._mainevent = this._eww.ReturnEvent;
                        this._afterEditCallBack();
                    }
                    catch (Exception ex2)
                    {
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("EventWaitEdit"), LangClass.GetResourceByKey("ErrorOfEventEdit"), ex2.StackTrace, 1, 3, false, "", "", "");
                    }
                };
                // ShowDialog blocks until the window closes, so the log entry below is written
                // after editing has finished.
                this._eww.ShowDialog();
                LogClass.AddLog(LogClass.OperationType.View, "啟動事件編輯：", this._displayControl.MainButton.Content.ToString());
            };
            // Each EditorWait builds its own inline control and handlers on its first Init;
            // InitCount is static and only records that some instance has been initialized.
            if (this._displayEasyControl == null)
            {
                this._displayEasyControl = new EditEasyWait();
                if (_uitext != null)
                {
                    this._displayEasyControl.chbShowText.Content = _uitext[0];
                }
                // Checking the box creates a new wait with Time 10 through Init(null). Unchecking
                // it sets IsRemoveEvent to true. In both cases the panel's current ReturnEvent is
                // reported to the host.
                this._displayEasyControl.chbShowText.Click += delegate (object sender, RoutedEventArgs e)
                {
                    try
                    {
                        if (this._displayEasyControl.chbShowText.IsChecked.Value)
                        {
                            this._displayEasyControl.Init(null);
                        }
                        this._isRemove = !this._displayEasyControl.chbShowText.IsChecked.Value;
                        this._mainevent = this._displayEasyControl.ReturnEvent;
                        this._afterEditCallBack();
                    }
                    catch (Exception ex2)
                    {
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("EventWaitEdit"), LangClass.GetResourceByKey("ErrorOfEventEdit"), ex2.StackTrace, 1, 3, false, "", "", "");
                    }
                };
                // A value typed into the box is sent to the host only when focus leaves the box,
                // not on each keystroke.
                this._displayEasyControl.nudReturnValue.LostFocus += delegate (object sender, RoutedEventArgs e)
                {
                    try
                    {
                        if (this._displayEasyControl.isChanged)
                        {
                            this._mainevent = this._displayEasyControl.ReturnEvent;
                            this._afterEditCallBack();
                        }
                    }
                    catch (Exception ex)
                    {
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("EventWaitEdit"), LangClass.GetResourceByKey("ErrorOfEventEdit"), ex.StackTrace, 1, 3, false, "", "", "");
                    }
                };
            }
            EditorWait.InitCount = 1;
        }

        private bool _isRemove;
        private EditButton _displayControl;
        private EditEasyWait _displayEasyControl;
        private EventBase _mainevent;
        private EditorBase.EndEditCallback _afterEditCallBack;
        private EditWaitWindow _eww;
        private List<EventBase> _eventList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditorWait()
        {
        }

        public override bool IsRemoveEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isRemove;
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
            set
            {
                this._eventList = value;
                // In hard mode the inline panel is left as it is.
                if (GlobalTempVar.Pdata.HardMode)
                {
                    return;
                }
                for (int i = 0; i < this._eventList.Count; i++)
                {
                    EventBase @event = this._eventList[i];
                    // Only a wait at index 1 counts. For example, [X, Wait, Y] loads that wait and
                    // checks the box. A wait at index 0 or 2 never matches, so the loop falls
                    // through and the box is unchecked.
                    if (@event is EventWait && i == 1)
                    {
                        // The list's own event is passed in, so later edits in the inline panel
                        // change that event directly.
                        this._displayEasyControl.SetEventEasy(@event as EventWait);
                        return;
                    }
                }
                this._displayEasyControl.SetEventEasy(null);
            }
        }

        public static int InitCount;
    }
}
