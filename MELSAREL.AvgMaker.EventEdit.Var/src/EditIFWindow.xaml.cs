using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Var
{
    /// <summary>
    /// A condition (EventIF): a variable compared with a number or another variable, and whether
    /// it has an else part. The lists add the branch, else and end rows from IsHaveElse
    /// (EventNewClass.AddConditionDiff, EditIf).
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.IF", InfoAttribute.ModeType.Hard, EventID.IF)]
    public partial class EditIFWindow : EditorWindowBase, IEdit
    {
        private EventIF _mainEvent;

        public EditIFWindow()
        {
            this.InitializeComponent();
            this.Init(new EventIF());
        }

        public void SetEvent(EventBase _event)
        {
            if (_event is EventIF)
            {
                // Edits go to a clone, so Cancel leaves the caller's event unchanged.
                this.Init(_event.Clone());
            }
        }

        public void SetText(string[] _uitext)
        {
            // A short array fills only the leading texts; the rest keep their XAML text.
            try
            {
                base.LblTitle = _uitext[0];
                this.btnOk.Content = _uitext[1];
                this.btnCancel.Content = _uitext[2];
                this.panel.SetText(_uitext);
                this.chbElse.Content = _uitext[7];
            }
            catch
            {
            }
        }

        private void EditorWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            this._mainEvent = this.returnEvent as EventIF;
            this.panel.Show(OperationPanel.Names(GlobalTempVar.Pdata.GameVar), OperationPanel.Compares,
                this._mainEvent.Index, this._mainEvent.Compare, this._mainEvent.IsVarValue, this._mainEvent.Value);
            this.chbElse.IsChecked = this._mainEvent.IsHaveElse;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this._mainEvent.Index = this.panel.Index;
            this._mainEvent.Compare = this.panel.Operator;
            this._mainEvent.IsVarValue = this.panel.IsVarValue;
            this._mainEvent.Value = this.panel.Value;
            this._mainEvent.Description = this.panel.Description;
            this._mainEvent.IsHaveElse = this.chbElse.IsChecked == true;
            this.isOk = true;
            this.returnEvent = this._mainEvent;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isOk = false;
            this.Close();
        }
    }
}
