/*
 * Provides the loop-break editor: a button whose click opens a fresh EditLoopBreakWindow as a
 * modal dialog, captioned from the same text array. When that window closes with OK, its result
 * becomes EditingEvent and the end-edit callback passed to Init runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using BrineLin;

namespace MELSAREL.AvgMaker.EventEdit.LoopBreak
{
	[InfoAttribute("MELSAREL.AvgMaker.EventEdit.LoopBreak", InfoAttribute.ModeType.Hard, 1, 2, 0, -1, -1, -1)]
	internal class EditorLoopBreak : EditorBase
	{
		private EditButton _displayControl;

		private EventBase _mainevent;

		private List<EventBase> _eventList;

		private EditorBase.EndEditCallback _afterEditCallBack;

		private EditLoopBreakWindow _elbw;

		public override UserControl DisplayControl
		{
			get
			{
				return this._displayControl;
			}
		}

		public override EventBase EditingEvent
		{
			get
			{
				return this._mainevent;
			}
		}

		public override List<EventBase> EventList
		{
			set
			{
				this._eventList = value;
			}
		}

		public override void Init(EditorBase.EndEditCallback _callBack, string[] _uitext = null)
		{
			this._afterEditCallBack = _callBack;
			this._displayControl = new EditButton();
			// Placeholder window; each click replaces it.
			this._elbw = new EditLoopBreakWindow();
			if (_uitext != null)
			{
				this._displayControl.MainButton.Content = _uitext[0];
			}
			this._displayControl.Click += delegate(object sender, RoutedEventArgs e)
			{
				// A new window is made for each click, because a closed WPF window cannot be shown
				// again.
				this._elbw = new EditLoopBreakWindow(this._eventList);
				if (_uitext != null)
				{
					this._elbw.SetText(_uitext);
				}
				this._elbw.Closing += new CancelEventHandler(this.OnWindowClosing);
				// ShowDialog blocks until the window closes, so the log entry below is written
				// after editing ends.
				this._elbw.ShowDialog();
			    LogClass.AddLog(LogClass.OperationType.执行操作, "选择要跳出的循环编号", this._displayControl.MainButton.Content.ToString());
			};
		}

		private void OnWindowClosing(object sender, CancelEventArgs e)
		{
			try
			{
				// Cancel leaves EditingEvent unchanged and does not run the callback.
				if (!this._elbw.IsOK())
				{
					return;
				}
				this._mainevent = this._elbw.ReturnEvent;
				this._afterEditCallBack();
			}
			catch (Exception ex)
			{
				// Any failure, including one thrown by the callback, is shown with its stack trace
				// instead of propagating.
				MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("ERROR"), LangClass.GetResourceByKey("ERRORTITLE"),ex.StackTrace);
			}
		}
	}
}
