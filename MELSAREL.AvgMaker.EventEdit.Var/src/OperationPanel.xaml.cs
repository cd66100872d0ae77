using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.AvgMaker.EventEdit.Var
{
    /// <summary>
    /// The part the variable and condition windows share: a variable, an operator (or a
    /// comparison) and a number or a second variable of the same list.
    /// </summary>
    public partial class OperationPanel : UserControl
    {
        /// <summary>
        /// The stored operator is its position here (EventVar.Operator), as in the mall's
        /// variable window.
        /// </summary>
        public static readonly string[] Operators = { "=", "+=", "-=", "*=", "/=" };

        /// <summary>
        /// The stored comparison is its position here (EventIF.Compare).
        /// </summary>
        public static readonly string[] Compares = { "==", "!=", ">", ">=", "<", "<=" };

        private List<string> _names;
        private int _index;
        private int _valueIndex;

        public OperationPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The variables of a list as the other windows name them, "001:name".
        /// </summary>
        public static List<string> Names(GameVar table)
        {
            return table.Data.Select((v, i) => (i + 1).ToString("D3") + ":" + v.Name).ToList();
        }

        /// <summary>
        /// Texts 3 to 6 of the window's language entry: variable, operator, number, variable.
        /// </summary>
        public void SetText(string[] _uitext)
        {
            this.labelVar.Content = _uitext[3];
            this.labelOperator.Content = _uitext[4];
            this.rbNumber.Content = _uitext[5];
            this.rbVar.Content = _uitext[6];
        }

        /// <summary>
        /// Shows an event's values. An index past the end of the list shows no variable and is
        /// kept as it is unless another one is chosen.
        /// </summary>
        public void Show(List<string> names, string[] operators, int index, int op, bool isVarValue, int value)
        {
            this._names = names;
            this._index = index;
            this._valueIndex = isVarValue ? value : 0;
            this.cbVar.ItemsSource = names;
            this.cbValueVar.ItemsSource = names;
            this.cbOperator.ItemsSource = operators;
            this.cbVar.SelectedIndex = index;
            this.cbOperator.SelectedIndex = op;
            this.rbVar.IsChecked = isVarValue;
            this.rbNumber.IsChecked = !isVarValue;
            this.nudValue.Value = isVarValue ? 0 : value;
            this.cbValueVar.SelectedIndex = this._valueIndex;
        }

        public int Index
        {
            get { return this.cbVar.SelectedIndex < 0 ? this._index : this.cbVar.SelectedIndex; }
        }

        public int Operator
        {
            get { return this.cbOperator.SelectedIndex < 0 ? 0 : this.cbOperator.SelectedIndex; }
        }

        public bool IsVarValue
        {
            get { return this.rbVar.IsChecked == true; }
        }

        public int Value
        {
            get
            {
                if (!this.IsVarValue)
                {
                    return (int)this.nudValue.Value;
                }
                return this.cbValueVar.SelectedIndex < 0 ? this._valueIndex : this.cbValueVar.SelectedIndex;
            }
        }

        /// <summary>
        /// The row text of the operation, e.g. "[001:hp] += 5" or "[001:hp] >= [002:mp]".
        /// </summary>
        public string Description
        {
            get
            {
                string value = this.IsVarValue ? "[" + this.VarName(this.Value) + "]" : this.Value.ToString();
                return "[" + this.VarName(this.Index) + "] " + this.cbOperator.Items[this.Operator] + " " + value;
            }
        }

        private string VarName(int index)
        {
            return index < this._names.Count ? this._names[index] : (index + 1).ToString("D3");
        }
    }
}
