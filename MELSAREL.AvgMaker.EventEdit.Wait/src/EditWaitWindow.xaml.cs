/*
 * A modal dialog for editing a wait event's Time. SetEvent loads a clone of the caller's event, so
 * Cancel leaves the original untouched. When the window loads, it takes the event back from
 * returnEvent and shows its Time, capped at 9999. OK copies the box value into Time, publishes the
 * event through returnEvent and sets isOk before closing. Cancel closes with isOk false, and the
 * caller checks that flag to decide whether to use ReturnEvent.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.MessageBox;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MELSAREL.AvgMaker.EventEdit.Wait
{
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.Wait", InfoAttribute.ModeType.Hard, EventID.引動等待)]
    public partial class EditWaitWindow : EditorWindowBase, IEdit
    {
        private EventWait _mainEvent;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditWaitWindow()
        {
            this._mainEvent = new EventWait();
            this.InitializeComponent();
            this._mainEvent = new EventWait();
            this.Init(this._mainEvent);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init(EventBase _eventBase)
        {
            base.Init(_eventBase);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEvent(EventBase _event)
        {
            if (_event is EventWait)
            {
                // Events that are not EventWait are ignored, and the window keeps whatever it held
                // before.
                this.Init((EventWait)_event.Clone());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetText(string[] _uitext)
        {
            // Expects at least five strings: title, OK, Cancel, time label and frame label. A
            // shorter array throws partway through, and the empty catch keeps the labels already
            // assigned.
            try
            {
                base.LblTitle = _uitext[0];
                ((Window)this).Title = _uitext[0];
                this.btnOk.Content = _uitext[1];
                this.btnCancel.Content = _uitext[2];
                this.labelTime.Content = _uitext[3];
                this.labelFrame.Content = _uitext[4];
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.isOk = true;
            // The cast truncates any fractional part of the box value.
            this._mainEvent.Time = (int)this.nudTime.Value;
            this.returnEvent = this._mainEvent;
            ((Window)this).Close();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isOk = false;
            ((Window)this).Close();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditorWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded runs after Init or SetEvent, so the event is re-read from returnEvent here.
            // Reassigning _mainEvent makes OK write into the event that was loaded.
            this._mainEvent = this.returnEvent as EventWait;
            this.nudTime.Value = (double)((this._mainEvent.Time > 9999) ? 9999 : this._mainEvent.Time);
            // This runs once the dialog is shown, so it replaces the LblTitle value that SetText
            // assigned before ShowDialog.
            base.LblTitle = LangClass.GetResourceByKey("EventWaitEdit");
            this.nudTime.SelectAll = true;
        }
    }
}
