/*
 * Edits a loop-break event: it counts the loops around the selected entry of
 * GlobalTempVar.allListHard, offers one combo choice per loop, and on OK stores the 1-based choice
 * in DivNumber. _max and the SetText captions must be set before Loaded runs BindData. OK leaves
 * the result in returnEvent for the caller's Closing handler.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using EventLoopBreak = MELSAREL.AvgMaker.DataStructure.EventClass.EventLoopBreak;
#pragma warning disable 436

namespace MELSAREL.AvgMaker.EventEdit.LoopBreak
{
	[EditorWindow("MELSAREL.AvgMaker.EventEdit.LoopBreak", InfoAttribute.ModeType.Hard, EventID.LoopBreak)]
	public partial class EditLoopBreakWindow : EditorWindowBase, IEdit
	{
		/// <summary>
		/// Count from GetLoopCount; zero or less offers no choice.
		/// </summary>
		private int _max;

		/// <summary>
		/// Captions from SetText; fields 3 and 4 go before and after each loop number.
		/// </summary>
		private string msgShow1 = "";
		private string msgShow2 = "";
		private string msgShow3 = "";
		private string msgShow4 = "";

		private EventLoopBreak _eventLoopBreak;
		
		public EditLoopBreakWindow()
		{
			InitializeComponent();
		}

		public EditLoopBreakWindow(List<EventBase> eventList)
		{
			InitializeComponent();
			Init(new EventLoopBreak());
			_max = GetLoopCount();
		}

		/// <summary>
		/// Walks back from the selected entry, adding one for each LoopRight and subtracting one
		/// for each LoopLeft, and stops after a LoopRight at indent 0. Example: for [A, LoopRight
		/// indent 0, LoopRight indent 1, B selected], the count becomes 1 at index 2, then 2 at
		/// index 1, where it stops and returns 2.
		/// </summary>
		public int GetLoopCount()
		{
			var num = 0;
			int num2 = 0;
			var list = new List<EventBase>();
			if (GlobalTempVar.allListHard != null && GlobalTempVar.allListHard.Count >= 3)
			{
				for (int i = 0; i < GlobalTempVar.allListHard.Count; i++)
				{
					// Ends as the smallest selected index above 0, or 0 if none is selected.
					if (GlobalTempVar.allListHard[i].IsSelect && num2 == 0)
					{
						num2 = i;
					}
					list.Add(GlobalTempVar.allListHard[i].EventBase);
				}
			}
			if (GlobalTempVar.allListHard != null && num2 == GlobalTempVar.allListHard.Count - 1)
			{
				return 0;
			}
			// Lists with fewer than three entries are never copied, so they give 0.
			if (list.Count == 0)
			{
				return 0;
			}
			int num3 = num2;
			if (num3 > list.Count - 1)
			{
				num3--;
			}
			for (int j = num3; j >= 0; j--)
			{
				// A LoopLeft at the start position is not counted.
				if (j != num3 || list[j].Code != EventID.LoopLeft)
				{
					if (list[j].Code == EventID.LoopRight)
					{
						num++;
						if (list[j].Indent == 0)
						{
							break;
						}
					}
					if (list[j].Code == EventID.LoopLeft)
					{
						num--;
					}
				}
			}
			return num;
		}

		private void EditLoopBreakWindow_Loaded(object sender, RoutedEventArgs e)
		{
			base.LblTitle = LangClass.GetResourceByKey("LOOPBREAKTITLE");
			_eventLoopBreak = returnEvent as EventLoopBreak;
			this.BindData();
			this.comboBoxBreak.SelectedIndex = 0;
		}

		private void BindData()
		{
			if (this._max <= 0)
			{
				// There is no loop to break, so OK is disabled.
				this.comboBoxBreak.Items.Add(msgShow1);
				this.btnOk.IsEnabled = false;
				return;
			}
			if (this._max == 1)
			{
				this.comboBoxBreak.Items.Add(msgShow2);
				return;
			}
			for (int i = 0; i < this._max; i++)
			{
				this.comboBoxBreak.Items.Add(this.msgShow3 + (i + 1) + this.msgShow4);
			}
		}

		public override void Init(EventBase _eventBase)
		{
			base.Init(_eventBase);
		}

		public void SetEvent(EventBase _event)
		{
			if (_event is EventLoopBreak)
			{
				this.Init(_event.Clone() as EventLoopBreak);
				this._max = this.GetLoopCount();
				if (this.EventContext != null)
				{
					this.SetEventIndent(this.EventContext);
				}
			}
		}

		private void SetEventIndent(List<EventBase> baseList)
		{
			if (baseList != null && baseList.Count > 0)
			{
				baseList.ForEach(delegate(EventBase t)
				{
					if (t.Code == EventID.LoopRight)
					{
						// The last LoopRight in the list sets the indent.
						returnEvent.Indent = t.Indent + 1;
					}
				});
			}
		}

		public void SetText(string[] _uitext)
		{
			try
			{
				base.LblTitle = _uitext[0];
				this.btnOk.Content = _uitext[1];
				this.btnCancel.Content = _uitext[2];
				// Index 3 is not read; if the array is short, the catch keeps the captions set
				// before the failing index.
				this.msgShow1 = _uitext[4];
				this.msgShow2 = _uitext[5];
				this.msgShow3 = _uitext[6];
				this.msgShow4 = _uitext[7];
			}
			catch
			{
			}
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			isOk = true;
			// Combo index 0 becomes DivNumber 1.
			this._eventLoopBreak.DivNumber = this.comboBoxBreak.SelectedIndex + 1;
			returnEvent = this._eventLoopBreak;
			// Close raises Closing, where the editor checks IsOK and reads ReturnEvent.
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			isOk = false;
			Close();
		}
	}
}
