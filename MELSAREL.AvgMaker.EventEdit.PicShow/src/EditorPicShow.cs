using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.MessageBox;
using BrineLin;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    /// <summary>
    /// The picture editor. Its menu button opens the advanced window (EditPicShowWindow); its
    /// easy-list button opens EditEasyPicShowWindow on the picture of Config.PicType found in
    /// EventList (the easy list adds the item's picture events to it for this editor).
    /// Built with EASY_ONLY (the plug-ins of parts 015, 017, 002: layers 2, 3, 4) it is in the easy
    /// menu only, with one button that opens the easy window.
    /// </summary>
#if EASY_ONLY
    [Info("MELSAREL.AvgMaker.EventEdit.PicShow", InfoAttribute.ModeType.Easy, 3, 0, 0)]
#else
    [Info("MELSAREL.AvgMaker.EventEdit.PicShow", InfoAttribute.ModeType.Both, 3, 0, 0)]
#endif
    internal class EditorPicShow : EditorBase
    {
        private EditButton _displayControl;
        private EditButton _displayEasyControl;
        private EventBase _mainevent;
        private bool _isRemove;
        private EndEditCallback _afterEditCallBack;
        private string[] _uiShowText;
#if !EASY_ONLY
        private EditPicShowWindow _epsw;
#endif
        private EditEasyPicShowWindow _eepsw;

        public override UserControl DisplayControl
        {
            get { return _displayControl; }
        }

        public override UserControl DisplayEasyExtraControl
        {
            get { return _displayEasyControl; }
        }

        public override EventBase EditingEvent
        {
            get { return _mainevent; }
        }

        public override bool IsRemoveEvent
        {
            get { return _isRemove; }
        }

        public override void Init(EndEditCallback _callBack, string[] _uitext = null)
        {
            _afterEditCallBack = _callBack;
            _uiShowText = _uitext;
            _displayControl = new EditButton();
            if (_uitext != null)
            {
                _displayControl.MainButton.Content = _uitext[0];
            }
#if EASY_ONLY
            // The easy menu shows this button; it is labelled for its layer by the language entry
            // of the assembly name, as EditPicShowWindow titles itself.
            _displayControl.MainButton.Content = LangClass.GetResourceByKey(GetType().Assembly.GetName().Name).Split('|')[0];
            _displayEasyControl = _displayControl;
            _displayControl.Click += _displayEasyControl_Click;
#else
            _displayControl.Click += _displayControl_Click;
#endif
            // The easy button is built once; a later Init (new texts) keeps the one already placed.
            if (_displayEasyControl == null)
            {
                _displayEasyControl = new EditButton();
                if (_uitext != null)
                {
                    _displayEasyControl.MainButton.Content = _uitext[0];
                }
                _displayEasyControl.Click += _displayEasyControl_Click;
            }
        }

        /// <summary>
        /// The first picture event of EventList that shows the picture of Config.PicType, or null.
        /// </summary>
        private void GetEditTextEvent()
        {
            _mainevent = EventList == null ? null : EventList.Find(t => t is EventPicShow && ((EventPicShow)t).PicId == (int)Config.PicType);
        }

#if !EASY_ONLY
        private void _displayControl_Click(object sender, RoutedEventArgs e)
        {
            _epsw = new EditPicShowWindow();
            if (_uiShowText != null)
            {
                _epsw.SetText(_uiShowText);
            }
            _epsw.Closing += delegate (object o, CancelEventArgs args)
            {
                try
                {
                    if (!_epsw.IsOK())
                    {
                        return;
                    }
                    _isRemove = false;
                    _mainevent = _epsw.ReturnEvent;
                    _afterEditCallBack();
                }
                catch (Exception msgerr)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("_MSGERROR"), LangClass.GetResourceByKey("_MSGTITLE"), msgerr.StackTrace, MELSARELMessageBoxIcon.Information, MELSARELMessageBoxButtons.OK, false);
                }
            };
            _epsw.ShowDialog();
            LogClass.AddLog(LogClass.OperationType.NORMAL, "编辑事件", _displayControl.MainButton.Content.ToString());
        }
#endif

        private void _displayEasyControl_Click(object sender, RoutedEventArgs e)
        {
            _eepsw = new EditEasyPicShowWindow(EventList);
            _eepsw.EventContext = EventList;
            _eepsw.PicType = (int)Config.PicType;
            if (_uiShowText != null)
            {
                _eepsw.SetText(_uiShowText);
            }
            GetEditTextEvent();
            // The window edits the event it is given, so it gets a copy: Cancel leaves the list as
            // it was.
            _eepsw.SetEvent(_mainevent == null ? null : _mainevent.Clone());
            _eepsw.Closing += delegate (object o, CancelEventArgs args)
            {
                try
                {
                    if (!_eepsw.IsOK())
                    {
                        return;
                    }
                    // OK on "(None)" clears the picture: the event is removed.
                    _isRemove = _eepsw.isClear;
                    _mainevent = _eepsw.ReturnEvent;
                    _afterEditCallBack();
                }
                catch (Exception msgerr)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("_MSGERROR"), LangClass.GetResourceByKey("_MSGTITLE"), msgerr.StackTrace, MELSARELMessageBoxIcon.Information, MELSARELMessageBoxButtons.OK, false);
                }
            };
            _eepsw.ShowDialog();
            LogClass.AddLog(LogClass.OperationType.NORMAL, "编辑事件", _displayEasyControl.MainButton.Content.ToString());
        }
    }
}
