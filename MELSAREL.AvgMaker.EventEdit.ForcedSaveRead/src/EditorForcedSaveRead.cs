/*
 * Editor plugin for the forced save/read event. Init creates an EditButton as the display control.
 * Each click opens a new modal EditForcedSaveReadWindow and hooks its Closing event. When the
 * window closes with OK, the returned event becomes EditingEvent and the end-edit callback runs.
 * DisplayControl and EditingEvent stay null until Init runs, and EditingEvent stays null until an
 * edit is confirmed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.MessageBox;
using BrineLin;

namespace MELSAREL.AvgMaker.EventEdit.ForcedSaveRead
{
    [InfoAttribute("MELSAREL.AvgMaker.EventEdit.ForcedSaveRead", InfoAttribute.ModeType.Hard, 1, 3, 1)]
    class EditorForcedSaveRead : EditorBase
    {
        private EditButton _displayControl;
        private EventBase _mainevent;
        private EndEditCallback _afterEditCallBack;
        private EditForcedSaveReadWindow _efsrw;

        #region 接口实现
        public override UserControl DisplayControl => _displayControl;

        public override EventBase EditingEvent => _mainevent;
        #endregion

        /// <summary>
        /// Index 0 of _uitext sets both the button label here and the window title in SetText.
        /// </summary>
        public override void Init(EndEditCallback _callBack,string[] _uitext = null)
        {
            _afterEditCallBack = _callBack;
            _displayControl = new EditButton();
            _efsrw = new EditForcedSaveReadWindow();
            if (_uitext != null)
            {
                _displayControl.MainButton.Content = _uitext[0];
            }
            _displayControl.Click += delegate
            {
                // A new window is made on every click, since a closed WPF window cannot be shown
                // again.
                _efsrw = new EditForcedSaveReadWindow();
                if (_uitext != null)
                {
                    _efsrw.SetText(_uitext);
                }
                _efsrw.Closing += _efsrw_Closing;
                _efsrw.ShowDialog();
                // The log is written after the dialog returns, whether it was confirmed or
                // cancelled.
                LogClass.AddLog(LogClass.OperationType.NORMAL, "编辑事件", _displayControl.MainButton.Content.ToString());
            };
        }

        #region EditWindow事件
        private void _efsrw_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Closing also fires on Cancel, so only a confirmed dialog updates the event.
                if (!_efsrw.IsOK())
                {
                    return;
                }
                _mainevent = _efsrw.ReturnEvent;
                _afterEditCallBack();
            }
            catch (Exception msgerr)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("_MSGERROR"), LangClass.GetResourceByKey("_MSGTITLE"), msgerr.StackTrace, 1, 3, false);
            }
        }
        #endregion
    }
}
