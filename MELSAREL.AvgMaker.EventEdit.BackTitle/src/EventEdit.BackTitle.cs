/*
 * Editor plugin for the back-title event. Init stores the completion callback and texts, then
 * creates the large display button and, when needed, the easy-edit button. Each button click
 * builds a fresh EditBackTitleWindow from the current event list and shows it modally. When the
 * window closes, a handler stores the edited event in _mainevent or marks a removal in _isRemove,
 * updates the clicked button's text, and invokes the callback. Assigning EventList sets the easy
 * button's text from whether the list holds an EventBackTitle.
 */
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
using LangClass = MELSAREL.AvgMaker.DataStructure.LangClass;

namespace MELSAREL.AvgMaker.EventEdit.BackTitle
{
    [Info("MELSAREL.AvgMaker.EventEdit.BackTitle", InfoAttribute.ModeType.Both, 1, 3, 2, 3, 2, 1)]
    internal class EditorBackTitle : EditorBase
    {
        /// <summary>
        /// Shared by every instance. An Init builds the easy-edit button when this is set or the
        /// instance has none yet; otherwise _displayEasyControl stays as it was.
        /// </summary>
        public static bool InitCount = true;

        /// <summary>
        /// 用于显示的文本
        /// </summary>
        private string[] _uiShowText;

        /// <summary>
        /// 是否移除事件，若为是，返回事件的清空事件将被调用
        /// </summary>
        private bool _isRemove;

        /// <summary>
        /// 大显示按钮
        /// </summary>
        private EditButton _displayControl;

        /// <summary>
        /// 简易编辑显示按钮
        /// </summary>
        private EditButton _displayEasyControl;

        /// <summary>
        /// 编辑完成后的主要显示事件
        /// </summary>
        private EventBase _mainevent;

        /// <summary>
        /// 事件列表
        /// </summary>
        private List<EventBase> _eventList;

        /// <summary>
        /// 编辑完成回调
        /// </summary>
        private EndEditCallback _afterEditCallBack;

        /// <summary>
        /// 主要编辑窗口
        /// </summary>
        private EditBackTitleWindow _ebtw;

        /// <summary>
        /// 主要显示事件
        /// </summary>
        public override EventBase EditingEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null until a dialog returns an event or GetEditTextEvent finds one. It is reset
                // to null when the easy button finds an empty list or no matching event.
                return _mainevent;
            }
        }

        /// <summary>
        /// 大显示按钮访问
        /// </summary>
        public override UserControl DisplayControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _displayControl;
            }
        }

        /// <summary>
        /// 简易编辑显示按钮访问
        /// </summary>
        public override UserControl DisplayEasyExtraControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _displayEasyControl;
            }
        }

        /// <summary>
        /// 是否移除主要显示事件
        /// </summary>
        public override bool IsRemoveEvent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isRemove;
            }
        }

        /// <summary>
        /// 事件列表信息，赋值后将立即刷新按钮上的文字
        /// </summary>
        public override List<EventBase> EventList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _eventList;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _eventList = value;
                // Throws if assigned null. It also depends on _displayEasyControl, which Init
                // creates.
                foreach (EventBase eventBase in _eventList)
                {
                    if (eventBase is EventBackTitle)
                    {
                        // One EventBackTitle is enough to mark the event as present; the rest of
                        // the list is not examined.
                        SetButtonText(_displayEasyControl.MainButton, true);
                        return;
                    }
                }
                SetButtonText(_displayEasyControl.MainButton, false);
            }
        }

        /// <summary>
        /// InitCount is cleared after the first call on any instance. A repeated Init on the same
        /// instance then keeps its existing easy button and subscription. A new instance still
        /// builds one, because its field is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init(EndEditCallback _callBack, string[] _uitext = null)
        {
            _afterEditCallBack = _callBack;
            _uiShowText = _uitext;
            _displayControl = new EditButton();
            // This window is replaced on every click by one built from _eventList.
            _ebtw = new EditBackTitleWindow();
            if (_uitext != null)
            {
                // Only the first text is used as a button caption; each dialog receives the whole
                // array through SetText.
                _displayControl.MainButton.Content = _uitext[0];
            }
            _displayControl.Click += _displayControl_Click;
            if (InitCount || _displayEasyControl == null)
            {
                _displayEasyControl = new EditButton();
                if (_uitext != null)
                {
                    _displayEasyControl.MainButton.Content = _uitext[0];
                }
                _displayEasyControl.Click += _displayEasyControl_Click;
            }
            InitCount = false;
        }

        /// <summary>
        /// Picks the first event whose Code is BackTitleSetting. Find yields null when nothing
        /// matches, so that case ends the same as an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetEditTextEvent()
        {
            if (EventList != null && EventList.Count > 0)
            {
                EventBase mainevent = EventList.Find((EventBase t) => t.Code == EventID.BackTitleSetting);
                _mainevent = mainevent;
            }
            else
            {
                _mainevent = null;
            }
        }

        /// <summary>
        /// 显示小按钮的编辑窗口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _displayEasyControl_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the large button, this path re-reads _mainevent from the list and passes it
            // through SetEvent, which reinitialises the window from its clone. A null result
            // leaves the constructor's choice in place.
            _ebtw = new EditBackTitleWindow(_eventList);
            if (_uiShowText != null)
            {
                _ebtw.SetText(_uiShowText);
            }
            GetEditTextEvent();
            _ebtw.SetEvent(_mainevent);
            // A new window gets a new subscription on each click, so handlers never accumulate.
            // Inside, sender is the clicked button captured from this method, not the closing
            // window o.
            _ebtw.Closing += delegate (object o, CancelEventArgs args)
            {
                try
                {
                    // Reset on every close so that an earlier removal request does not carry over.
                    _isRemove = false;
                    if (_ebtw.IsOK())
                    {
                        _mainevent = _ebtw.ReturnEvent;
                    }
                    else
                    {
                        // A plain cancel returns before the button text or the callback is
                        // touched.
                        if (!_ebtw.isClear)
                            return;
                        // A clear is ignored when no back-title event was found in the list.
                        if (_mainevent == null)
                        {
                            return;
                        }
                        _isRemove = true;
                    }
                    // After a clear, IsOK() is false, so the button shows the state without the
                    // event.
                    SetButtonText((Button)sender, _ebtw.IsOK());
                    _afterEditCallBack();
                }
                catch (Exception ex)
                {
                    // Any failure inside the handler is shown with its stack trace instead of
                    // leaving the Closing event.
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(400)), LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(450)), ex.StackTrace, 1, 3);
                }
            };
            _ebtw.ShowDialog();
            // Runs after the modal dialog returns and logs the clicked button's caption.
            Button button = sender as Button;
            LogClass.AddLog(LogClass.OperationType.info, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(378), button.Content.ToString());
        }

        /// <summary>
        /// 显示大按钮的编辑窗口
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _displayControl_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the easy button, but without GetEditTextEvent or SetEvent. The window
            // edits whatever event its constructor took from _eventList.
            _ebtw = new EditBackTitleWindow(_eventList);
            if (_uiShowText != null)
            {
                _ebtw.SetText(_uiShowText);
            }
            _ebtw.Closing += delegate (object o, CancelEventArgs args)
            {
                try
                {
                    _isRemove = false;
                    if (_ebtw.IsOK())
                    {
                        _mainevent = _ebtw.ReturnEvent;
                    }
                    else
                    {
                        if (!_ebtw.isClear)
                            return;
                        // Unlike the easy-button handler, removal is requested even when
                        // _mainevent is null.
                        _isRemove = true;
                    }
                    SetButtonText((Button)sender, _ebtw.IsOK());
                    _afterEditCallBack();
                }
                catch (Exception ex)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(400)), LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(450)), ex.StackTrace, 1, 3);
                }
            };
            _ebtw.ShowDialog();
            Button button = sender as Button;
            LogClass.AddLog(LogClass.OperationType.info, btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(378), button.Content.ToString());
        }

        /// <summary>
        /// 设置按钮是否可用，若不强制，尽量使用本方法
        /// </summary>
        /// <param name="btn">按钮</param>
        /// <param name="isHas">是否有该事件</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetButtonText(Button btn, bool isHas)
        {
            base.SetButtonText(btn, isHas);
        }
    }
}
