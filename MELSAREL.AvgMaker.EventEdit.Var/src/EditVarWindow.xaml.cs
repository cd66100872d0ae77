using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Var
{
    /// <summary>
    /// Changes a value variable (EventVar): the variable, the operator, a number or another
    /// variable.
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.Var", InfoAttribute.ModeType.Hard, EventID.Calc)]
    public partial class EditVarWindow : EditorWindowBase, IEdit
    {
        private EventVar _mainEvent;

        public EditVarWindow()
        {
            this.InitializeComponent();
            this.Init(new EventVar());
        }

        public void SetEvent(EventBase _event)
        {
            if (_event is EventVar)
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
            }
            catch
            {
            }
        }

        private void EditorWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            this._mainEvent = this.returnEvent as EventVar;
            this.panel.Show(OperationPanel.Names(GlobalTempVar.Pdata.GameVar), OperationPanel.Operators,
                this._mainEvent.Index, this._mainEvent.Operator, this._mainEvent.IsVarValue, this._mainEvent.Value);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this._mainEvent.Index = this.panel.Index;
            this._mainEvent.Operator = this.panel.Operator;
            this._mainEvent.IsVarValue = this.panel.IsVarValue;
            this._mainEvent.Value = this.panel.Value;
            this._mainEvent.Description = this.panel.Description;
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
